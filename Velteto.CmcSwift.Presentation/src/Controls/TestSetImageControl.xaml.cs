/*
 * Draws a test set picture from stacked SVG layers: a background chosen by test set type, plus
 * overlay images for voltage and current outputs, binary outputs and inputs, and auxiliary DC
 * state. Update assigns each layer its file name from the test set type, picks zoom settings from
 * the control's resources, and then calls UpdateConfigImagesVisibilityCore, which hides all
 * overlays and turns back on those the bound configuration uses. The bound TestSetConfig and test
 * set service are watched through weak event proxies that are replaced whenever either bindable
 * property changes. Collection edits, an aux DC voltage change or an aux DC state change rerun
 * only the visibility pass, while a new TestSet reruns Update. The analog show methods only switch
 * images on, so they rely on HideAllOutputImages running first.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.Quantities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Presentation.Controls;

public partial class TestSetImageControl
{
    /// <summary>
    /// Setting a new configuration runs TestSetConfigChanged, which moves the change subscriptions
    /// to the new object and redraws; with OneWay binding the control never pushes a value back to
    /// its source.
    /// </summary>
    public static readonly BindableProperty TestSetConfigProperty = BindableProperty.Create(nameof(TestSetConfig), typeof(TestSetConfig), typeof(TestSetImageControl), null, BindingMode.OneWay, propertyChanged: TestSetConfigChanged);

    /// <summary>
    /// A new service only moves the aux DC state subscription and does not redraw by itself, so the
    /// aux DC images catch up on the next visibility pass.
    /// </summary>
    public static readonly BindableProperty TestSetServiceProperty = BindableProperty.Create(nameof(TestSetService), typeof(TestSetService), typeof(TestSetImageControl), null, BindingMode.OneWay, propertyChanged: TestSetServiceChanged);

    /// <summary>
    /// Defaults to ZoomType.None, the one value for which Update assigns sources to every group of
    /// images; a new value reruns Update through ZoomTypeChanged.
    /// </summary>
    public static readonly BindableProperty ZoomTypeProperty = BindableProperty.Create(nameof(ZoomType), typeof(ZoomType), typeof(TestSetImageControl), ZoomType.None, BindingMode.OneWay, propertyChanged: ZoomTypeChanged);

    /// <summary>
    /// Has no change callback because Update writes it from the control's resources; it is left
    /// unchanged whenever no resource key matches, for example with ZoomType.None or a Cmc850.
    /// </summary>
    public static readonly BindableProperty ZoomSettingsProperty = BindableProperty.Create(nameof(ZoomSettings), typeof(ZoomSettings), typeof(TestSetImageControl), null, BindingMode.OneWay);

    // Set all SvgImage elements that represent I/O config images
    private readonly IReadOnlyList<SvgImage> outputImages;
    /// <summary>
    /// Each proxy holds one weak subscription so that it can be removed later. RegisterUpdates
    /// overwrites these fields without removing what they held, so DeregisterUpdates has to run
    /// first, as TestSetConfigChanged does.
    /// </summary>
    private IWeakEventProxy? testSetConfigPropertyChangedProxy;
    private IWeakEventProxy? vOutputConfigsCollectionChangedProxy;
    private IWeakEventProxy? iOutputConfigsCollectionChangedProxy;
    private IWeakEventProxy? binaryOutputConfigsCollectionChangedProxy;
    private IWeakEventProxy? binaryInputConfigsCollectionChangedProxy;
    private IWeakEventProxy? auxDCVoltagePropertyChangedProxy;
    /// <summary>
    /// Kept apart from the config proxies because it follows the service rather than the
    /// configuration and is swapped by TestSetServiceChanged on its own.
    /// </summary>
    private IWeakEventProxy? auxDCStatePropertyChangedProxy;

    public TestSetImageControl()
    {
        // Must run before the list below is built, since it creates the named SvgImage elements
        // the list collects.
        InitializeComponent();

        // Every overlay except testSetImage belongs here, because HideAllOutputImages walks only
        // this list; an overlay added to the XAML but not to this list would keep whatever
        // visibility it last had after each pass.
        outputImages =
        [
            // Voltage
            voltageOutput1Header, voltageOutput1Bg, voltageOutput1,
            voltageOutput1NBg, voltageOutput1N,
            voltageOutput2Header, voltageOutput2Bg, voltageOutput2,
            voltageOutput3Header, voltageOutput3Bg, voltageOutput3,

            // Current
            currentOutput1Header, currentOutput1NHeader,
            currentOutput2Header, currentOutput3Header,
            currentOutput1Bg, currentOutput1NBg,
            currentOutput2Bg, currentOutput3Bg,
            currentOutput1, currentOutput1N,
            currentOutput2, currentOutput3,

            // Binary outputs and inputs
            binaryOutputHeader, binaryOutput1, binaryOutput2,
            binaryOutput3, binaryOutput4,
            binaryInputHeader, binaryInput1, binaryInput2, binaryInput3,
            binaryInput4, binaryInput5, binaryInput6, binaryInput7,
            binaryInput8, binaryInput9, binaryInput10,

            // Auxiliary DC images
            auxDCSelected, auxDCActive, auxDCActiveSafe,
        ];
    }

    /// <summary>
    /// While this is null, Update and the visibility pass return at once, and the public show
    /// methods must not be called because the helpers dereference it.
    /// </summary>
    public TestSetConfig? TestSetConfig
    {
        get => (TestSetConfig)GetValue(TestSetConfigProperty)!;
        set => SetValue(TestSetConfigProperty, value);
    }

    public ITestSetService? TestSetService
    {
        get => (ITestSetService)GetValue(TestSetServiceProperty)!;
        set => SetValue(TestSetServiceProperty, value);
    }

    public ZoomType ZoomType
    {
        get => (ZoomType)GetValue(ZoomTypeProperty)!;
        set => SetValue(ZoomTypeProperty, value);
    }

    public ZoomSettings ZoomSettings
    {
        get => (ZoomSettings)GetValue(ZoomSettingsProperty)!;
        set => SetValue(ZoomSettingsProperty, value);
    }

    protected override void OnBindingContextChanged()
    {
        // A new binding context redraws with whatever TestSetConfig is bound at that moment;
        // Update returns immediately while it is still null.
        base.OnBindingContextChanged();
        Update();
    }

    /// <summary>
    /// Reruns the visibility pass without changing image sources or zoom settings, and does nothing
    /// while TestSetConfig is null.
    /// </summary>
    public void UpdateConfigImagesVisibility()
    {
        UpdateConfigImagesVisibilityCore();
    }

    /// <summary>
    /// Narrows the picture to a single analog output config: all overlays are hidden, then only the
    /// groups of this config come back. A SignalType of V takes the voltage path and every other
    /// signal type goes to the current path. Any later config or service event reruns the full pass
    /// and restores every configured overlay.
    /// </summary>
    public void ShowConfiguredAnalogOutputConfig(AnalogOutputConfig outputConfig)
    {
        HideAllOutputImages();

        // Since everything was just hidden, a current config's A4 group gets the neutral header
        // unless an earlier group in the same mapping has already shown currentOutput1Header.
        if (outputConfig.SignalType == SignalType.V)
            ShowVoltageOutputs(outputConfig);
        else
            ShowCurrentOutputs(outputConfig);
    }

    /// <summary>
    /// Binary outputs, analog outputs and aux DC stay hidden here until the next full visibility
    /// pass.
    /// </summary>
    public void ShowConfiguredBinaryInputs()
    {
        HideAllOutputImages();

        ShowBinaryInputs();
    }

    /// <summary>
    /// Binary inputs, analog outputs and aux DC stay hidden here until the next full visibility
    /// pass.
    /// </summary>
    public void ShowConfiguredBinaryOutputs()
    {
        HideAllOutputImages();

        ShowBinaryOutputs();
    }

    /// <summary>
    /// Full redraw in three steps: choose zoom settings, assign image sources, then rerun the
    /// visibility pass. Sources are reassigned only for the group matching the current zoom, or for
    /// all groups with ZoomType.None; the other groups keep the sources they had before.
    /// </summary>
    private void Update()
    {
        if (TestSetConfig == null)
            return;

        // The resource key depends on both zoom type and test set type; Cmc256Plus shares the
        // Cmc356 keys and any other pairing gives null. For example, BinaryInputs on a Cmc430
        // picks zoomSettingsCMC430BinIn.
        var resourceName = ZoomType switch
        {
            ZoomType.AnalogOutputs => TestSetConfig.TestSet.TestSetType switch
            {
                TestSetType.Cmc430 => "zoomSettingsCMC430",
                TestSetType.Cmc353 => "zoomSettingsCMC353",
                TestSetType.Cmc356 or TestSetType.Cmc256Plus => "zoomSettingsCMC356",
                TestSetType.Cmc500 => "zoomSettingsCMC500",
                _ => null
            },
            ZoomType.BinaryInputs => TestSetConfig.TestSet.TestSetType switch
            {
                TestSetType.Cmc430 => "zoomSettingsCMC430BinIn",
                TestSetType.Cmc353 => "zoomSettingsCMC353BinIn",
                TestSetType.Cmc356 or TestSetType.Cmc256Plus => "zoomSettingsCMC356BinIn",
                TestSetType.Cmc500 => "zoomSettingsCMC500BinIn",
                _ => null
            },
            ZoomType.BinaryOutputs => TestSetConfig.TestSet.TestSetType switch
            {
                TestSetType.Cmc430 => "zoomSettingsCMC430BinOut",
                TestSetType.Cmc353 => "zoomSettingsCMC353BinOut",
                TestSetType.Cmc356 or TestSetType.Cmc256Plus => "zoomSettingsCMC356BinOut",
                TestSetType.Cmc500 => "zoomSettingsCMC500BinOut",
                _ => null
            },
            ZoomType.AuxDC => TestSetConfig.TestSet.TestSetType switch
            {
                TestSetType.Cmc430 => "zoomSettingsCMC430AuxDC",
                TestSetType.Cmc353 => "zoomSettingsCMC353AuxDC",
                TestSetType.Cmc356 or TestSetType.Cmc256Plus => "zoomSettingsCMC356AuxDC",
                TestSetType.Cmc500 => "zoomSettingsCMC500AuxDC",
                _ => null
            },
            _ => null
        };

        // With a null key the previous ZoomSettings stays in place; a non-null key is cast
        // directly, so that resource has to exist and hold a ZoomSettings.
        if (resourceName != null)
            ZoomSettings = (ZoomSettings)Resources[resourceName];

        // Times the source assignments and the visibility pass that follow; the elapsed
        // milliseconds go to Log.Perf at the end.
        var stopwatch = Stopwatch.StartNew();
        // The background is assigned for every zoom type, so it always follows the current test
        // set type.
        testSetImage.Source = GetTestSetImage();
        // Analog output layers; each getter returns an empty string for a test set type that lacks
        // that layer.
        if (ZoomType is ZoomType.None or ZoomType.AnalogOutputs)
        {
            voltageOutput1Header.Source = GetVoltageOutput1Header();
            voltageOutput1Bg.Source = GetVoltageOutput1Bg();
            voltageOutput1.Source = GetVoltageOutput1();
            voltageOutput1NBg.Source = GetVoltageOutput1NBg();
            voltageOutput1N.Source = GetVoltageOutput1N();
            voltageOutput2Header.Source = GetVoltageOutput2Header();
            voltageOutput2Bg.Source = GetVoltageOutput2Bg();
            voltageOutput2.Source = GetVoltageOutput2();
            voltageOutput3Header.Source = GetVoltageOutput3Header();
            voltageOutput3Bg.Source = GetVoltageOutput3Bg();
            voltageOutput3.Source = GetVoltageOutput3();

            currentOutput1Header.Source = GetCurrentOutput1Header();
            currentOutput1NHeader.Source = GetCurrentOutput1NHeader();
            currentOutput2Header.Source = GetCurrentOutput2Header();
            currentOutput3Header.Source = GetCurrentOutput3Header();
            currentOutput1Bg.Source = GetCurrentOutput1Bg();
            currentOutput1NBg.Source = GetCurrentOutput1NBg();
            currentOutput2Bg.Source = GetCurrentOutput2Bg();
            currentOutput3Bg.Source = GetCurrentOutput3Bg();
            currentOutput1.Source = GetCurrentOutput1();
            currentOutput1N.Source = GetCurrentOutput1N();
            currentOutput2.Source = GetCurrentOutput2();
            currentOutput3.Source = GetCurrentOutput3();
        }

        // Binary output layers, refreshed only without zoom or when zoomed on binary outputs.
        if (ZoomType is ZoomType.None or ZoomType.BinaryOutputs)
        {
            binaryOutputHeader.Source = GetBinaryOutputHeader();
            binaryOutput1.Source = GetBinaryOutput1();
            binaryOutput2.Source = GetBinaryOutput2();
            binaryOutput3.Source = GetBinaryOutput3();
            binaryOutput4.Source = GetBinaryOutput4();
        }

        // Binary input layers; on a Cmc430 inputs 7 to 10 receive an empty string.
        if (ZoomType is ZoomType.None or ZoomType.BinaryInputs)
        {
            binaryInputHeader.Source = GetBinaryInputHeader();
            binaryInput1.Source = GetBinaryInput1();
            binaryInput2.Source = GetBinaryInput2();
            binaryInput3.Source = GetBinaryInput3();
            binaryInput4.Source = GetBinaryInput4();
            binaryInput5.Source = GetBinaryInput5();
            binaryInput6.Source = GetBinaryInput6();
            binaryInput7.Source = GetBinaryInput7();
            binaryInput8.Source = GetBinaryInput8();
            binaryInput9.Source = GetBinaryInput9();
            binaryInput10.Source = GetBinaryInput10();
        }

        // Auxiliary DC
        if (ZoomType is ZoomType.None or ZoomType.AuxDC)
        {
            // The two active images differ only for Cmc500; the other types reuse the activated
            // file for auxDCActiveSafe.
            auxDCSelected.Source = GetAuxDCSelected();
            auxDCActive.Source = GetAuxDCActive();
            auxDCActiveSafe.Source = GetAuxDCActiveSafe();
        }

        // Sources must be in place before this pass, which only decides which of them are shown.
        UpdateConfigImagesVisibilityCore();

        Log.Perf(stopwatch.ElapsedMilliseconds, "TestSetImageControl Update");
    }

#pragma warning disable CA1502, CA1506
    /// <summary>
    /// Recomputes overlay visibility from the current config and service state, starting from all
    /// hidden. It is called by Update, by the public wrapper and by every change handler, so it
    /// must stay cheap enough to run on each collection edit.
    /// </summary>
    private void UpdateConfigImagesVisibilityCore()
    {
        if (TestSetConfig == null)
            return;

        HideAllOutputImages();

        // A Cmc850 returns here with every overlay hidden, leaving just the background image.
        if (TestSetConfig.TestSet.TestSetType == TestSetType.Cmc850)
            return;

        // Voltage configs run before current configs on purpose: the A4 branch of
        // ShowCurrentOutputs reads voltageOutput1Header, so voltage headers must already be set.
        // Several configs add up, since the analog show methods never hide anything.
        foreach (var vOutputConfig in TestSetConfig.VOutputConfigs)
            ShowVoltageOutputs(vOutputConfig);

        foreach (var iOutputConfig in TestSetConfig.IOutputConfigs)
            ShowCurrentOutputs(iOutputConfig);

        // Binary and aux DC visibility are assigned outright, true or false, so their position
        // after the analog steps does not change the result.
        ShowBinaryOutputs();
        ShowBinaryInputs();

        ShowAuxDC();
    }

    /// <summary>
    /// Looks up the bound test set's capability, takes the voltage mapping selected by the config's
    /// WiringImageIndex and switches on the slot images for each group name. Group names map to
    /// slots: 1-3, A or A1-3 to slot 1; 4 or A4 to the slot 1 neutral images plus the slot 1
    /// header; B or 4-6 to slot 2; C to slot 3. Any other name shows nothing.
    /// </summary>
    private void ShowVoltageOutputs(AnalogOutputConfig vOutputConfig)
    {
        var testSetCapability = TestSetCapability.GetCapability(TestSetConfig!.TestSet);
        var outputGroups = testSetCapability.GetVMapping(vOutputConfig.WiringImageIndex).Groups;

        foreach (var outputGroup in outputGroups)
        {
            // The checks are separate ifs, but each group carries one name, so at most one branch
            // fires per group.
            if (outputGroup.Name is "1-3" or "A" or "A1-3")
            {
                voltageOutput1Header.IsVisible = true;
                voltageOutput1Bg.IsVisible = true;
                voltageOutput1.IsVisible = true;
            }
            // Groups 4 and A4 switch on the same three images and share the slot 1 header with the
            // 1-3 group.
            if (outputGroup.Name is "4")
            {
                voltageOutput1Header.IsVisible = true;
                voltageOutput1NBg.IsVisible = true;
                voltageOutput1N.IsVisible = true;
            }
            if (outputGroup.Name is "A4")
            {
                voltageOutput1Header.IsVisible = true;
                voltageOutput1NBg.IsVisible = true;
                voltageOutput1N.IsVisible = true;
            }
            if (outputGroup.Name is "B" or "4-6")
            {
                voltageOutput2Header.IsVisible = true;
                voltageOutput2Bg.IsVisible = true;
                voltageOutput2.IsVisible = true;
            }
            if (outputGroup.Name is "C")
            {
                voltageOutput3Header.IsVisible = true;
                voltageOutput3Bg.IsVisible = true;
                voltageOutput3.IsVisible = true;
            }
        }
    }

    /// <summary>
    /// Same lookup as ShowVoltageOutputs but with the current mapping. Unlike the voltage side, the
    /// names 4 and 4-6 are not recognised here, and A4 switches on only the neutral images, never
    /// the main slot 1 images.
    /// </summary>
    private void ShowCurrentOutputs(AnalogOutputConfig iOutputConfig)
    {
        var testSetCapability = TestSetCapability.GetCapability(TestSetConfig!.TestSet);
        var outputGroups = testSetCapability.GetIMapping(iOutputConfig.WiringImageIndex).Groups;

        foreach (var outputGroup in outputGroups)
        {
            if (outputGroup.Name is "1-3" or "A" or "A1-3")
            {
                currentOutput1Header.IsVisible = true;
                currentOutput1Bg.IsVisible = true;
                currentOutput1.IsVisible = true;
            }
            if (outputGroup.Name is "A4")
            {
                // This test reads state left by earlier steps: voltage headers from the voltage
                // pass, and the current header only if a 1-3, A or A1-3 group came before A4 in
                // this mapping. For example, with voltage group A and current group A4 the voltage
                // header is visible, so currentOutput1NHeader stays hidden.
                if (!voltageOutput1Header.IsVisible && !currentOutput1Header.IsVisible)
                    currentOutput1NHeader.IsVisible = true; // only show the N header if there is no A header (CMC500)
                currentOutput1NBg.IsVisible = true;
                currentOutput1N.IsVisible = true;
            }
            // Current group B maps to slot 2 only; there is no 4-6 alias on the current side.
            if (outputGroup.Name is "B")
            {
                currentOutput2Header.IsVisible = true;
                currentOutput2Bg.IsVisible = true;
                currentOutput2.IsVisible = true;
            }
            if (outputGroup.Name is "C")
            {
                currentOutput3Header.IsVisible = true;
                currentOutput3Bg.IsVisible = true;
                currentOutput3.IsVisible = true;
            }
        }
    }
#pragma warning restore CA1502, CA1506

    private void ShowBinaryOutputs()
    {
        // The header shows when at least one binary output config exists, and each output image
        // shows when some config has that Index. Duplicates change nothing and indexes outside 1
        // to 4 light only the header. For example, configs with Index 2 and 4 show the header,
        // output 2 and output 4.
        binaryOutputHeader.IsVisible = TestSetConfig!.BinaryOutputConfigs.Any();
        binaryOutput1.IsVisible = TestSetConfig.BinaryOutputConfigs.Any(x => x.Index == 1);
        binaryOutput2.IsVisible = TestSetConfig.BinaryOutputConfigs.Any(x => x.Index == 2);
        binaryOutput3.IsVisible = TestSetConfig.BinaryOutputConfigs.Any(x => x.Index == 3);
        binaryOutput4.IsVisible = TestSetConfig.BinaryOutputConfigs.Any(x => x.Index == 4);
    }

    private void ShowBinaryInputs()
    {
        // Same rule for inputs 1 to 10; an empty collection hides the header and every input
        // image.
        binaryInputHeader.IsVisible = TestSetConfig!.BinaryInputConfigs.Any();
        binaryInput1.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 1);
        binaryInput2.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 2);
        binaryInput3.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 3);
        binaryInput4.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 4);
        binaryInput5.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 5);
        binaryInput6.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 6);
        binaryInput7.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 7);
        binaryInput8.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 8);
        binaryInput9.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 9);
        binaryInput10.IsVisible = TestSetConfig.BinaryInputConfigs.Any(x => x.Index == 10);
    }

    /// <summary>
    /// Aux DC bg images are added beforehand, indicate only which one is selected or active in the parent grid
    /// </summary>
    private void ShowAuxDC()
    {
        // Without a service or an aux DC state all three aux images stay hidden, as
        // HideAllOutputImages always runs before this in the visibility pass.
        if (TestSetService == null || TestSetService.AuxDCState == null)
            return;

        // Selected depends only on the configured voltage: a Value of 0 or below hides it and
        // anything above 0 shows it.
        auxDCSelected.IsVisible = TestSetConfig!.AuxDCVoltage.Value > 0;
        // Active and auxDCActiveSafe come from the live state and are set independently, so both
        // can be visible at once if the state reports both.
        auxDCActive.IsVisible = TestSetService.AuxDCState.IsOn;
        auxDCActiveSafe.IsVisible = TestSetService.AuxDCState.IsOnButNotArmed;
    }

    /// <summary>
    /// Hides every overlay in outputImages; testSetImage is not in the list, so its visibility is
    /// never touched here.
    /// </summary>
    private void HideAllOutputImages()
    {
        foreach (var outputImage in outputImages)
            outputImage.IsVisible = false;
    }

    internal void RegisterUpdates(TestSetConfig testSetConfig)
    {
        // Subscribes weakly to the config itself, its four config collections and its AuxDCVoltage
        // instance. The AuxDCVoltage object is captured now, so its changes reach the handler only
        // while that same instance is in use.
        testSetConfigPropertyChangedProxy = WeakEvent.PropertyChanged.Add(testSetConfig, TestSetConfigPropertyChanged);
        vOutputConfigsCollectionChangedProxy = WeakEvent.CollectionChanged.Add(testSetConfig.VOutputConfigs, VOutputConfigsCollectionChanged);
        iOutputConfigsCollectionChangedProxy = WeakEvent.CollectionChanged.Add(testSetConfig.IOutputConfigs, IOutputConfigsCollectionChanged);
        binaryOutputConfigsCollectionChangedProxy = WeakEvent.CollectionChanged.Add(testSetConfig.BinaryOutputConfigs, BinaryOutputConfigsCollectionChanged);
        binaryInputConfigsCollectionChangedProxy = WeakEvent.CollectionChanged.Add(testSetConfig.BinaryInputConfigs, BinaryInputConfigsCollectionChanged);
        auxDCVoltagePropertyChangedProxy = WeakEvent.PropertyChanged.Add(testSetConfig.AuxDCVoltage, AuxDCVoltagePropertyChanged);
    }

    internal void DeregisterUpdates()
    {
        // Each subscription is removed and its field cleared; null fields are skipped, so calling
        // this twice, or before any registration, has no effect.
        testSetConfigPropertyChangedProxy?.Remove();
        testSetConfigPropertyChangedProxy = null;

        vOutputConfigsCollectionChangedProxy?.Remove();
        vOutputConfigsCollectionChangedProxy = null;

        iOutputConfigsCollectionChangedProxy?.Remove();
        iOutputConfigsCollectionChangedProxy = null;

        binaryOutputConfigsCollectionChangedProxy?.Remove();
        binaryOutputConfigsCollectionChangedProxy = null;

        binaryInputConfigsCollectionChangedProxy?.Remove();
        binaryInputConfigsCollectionChangedProxy = null;

        auxDCVoltagePropertyChangedProxy?.Remove();
        auxDCVoltagePropertyChangedProxy = null;
    }

    internal void RegisterTestSetServiceUpdates(ITestSetService newTestSetService)
    {
        // Only the service's PropertyChanged is watched, for the aux DC state; a null argument
        // leaves the proxy field as it was.
        if (newTestSetService != null)
            auxDCStatePropertyChangedProxy = WeakEvent.PropertyChanged.Add(newTestSetService, AuxDCStatePropertyChanged);
    }

    internal void DeregisterTestSetServiceUpdates()
    {
        // Clears the aux DC state subscription so the old service no longer triggers visibility
        // passes on this control.
        auxDCStatePropertyChangedProxy?.Remove();
        auxDCStatePropertyChangedProxy = null;
    }

    private static void TestSetConfigChanged(BindableObject element, object? oldValue, object? newValue)
    {
        var testSetImageControl = (TestSetImageControl)element;
        // Old subscriptions go first so events from the replaced config stop rerunning the passes.
        // With a null new value nothing is registered and Update is not called, so the control
        // keeps the images it last drew.
        testSetImageControl.DeregisterUpdates();

        if (newValue is TestSetConfig testSetConfig)
        {
            testSetImageControl.RegisterUpdates(testSetConfig);
            testSetImageControl.Update();
        }
    }

    private static void TestSetServiceChanged(BindableObject element, object? oldValue, object? newValue)
    {
        var testSetImageControl = (TestSetImageControl)element;
        // Swaps only the aux DC state subscription; no redraw happens here.
        testSetImageControl.DeregisterTestSetServiceUpdates();

        if (newValue is ITestSetService testSetService)
            testSetImageControl.RegisterTestSetServiceUpdates(testSetService);
    }

    private void AuxDCStatePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only a change reported for AuxDCState triggers the pass; any other property name,
        // including a null or empty one, is ignored.
        if (e.PropertyName == nameof(TestSetService.AuxDCState))
            UpdateConfigImagesVisibilityCore();
    }

    private void IOutputConfigsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Any add, remove, replace or reset on the current output configs reruns the pass; the
        // event arguments are not inspected.
        UpdateConfigImagesVisibilityCore();
    }

    private void VOutputConfigsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Voltage output config edits rerun the pass the same way, ignoring the event arguments.
        UpdateConfigImagesVisibilityCore();
    }

    private void BinaryOutputConfigsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Binary output config edits rerun the pass, which rereads every Index.
        UpdateConfigImagesVisibilityCore();
    }

    private void BinaryInputConfigsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Binary input config edits rerun the pass, which rereads every Index.
        UpdateConfigImagesVisibilityCore();
    }

    private void TestSetConfigPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A new TestSet can change the type, and with it every file name and zoom key, so this
        // runs the full Update rather than just the visibility pass; other config properties are
        // ignored.
        if (e.PropertyName == nameof(TestSetConfig.TestSet))
            Update();
    }

    private void AuxDCVoltagePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Reacts to the quantity's Value, which ShowAuxDC compares with zero to decide on the
        // selected image.
        if (e.PropertyName == nameof(QuantityBase.Value))
            UpdateConfigImagesVisibilityCore();
    }

    private static void ZoomTypeChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // Reruns Update so the zoom settings and the zoomed group's sources follow the new zoom
        // type.
        if (newValue != null)
        {
            var control = (TestSetImageControl)bindable;
            control.ZoomType = (ZoomType)newValue;
            control.Update();
        }
    }

    private string GetTestSetImage()
    {
        // Unknown types, including Cmc850, get Placeholder.svg, while Cmc500 chooses among its
        // backgrounds from the device options.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Background.svg",
            TestSetType.Cmc353 => "CMC353_Background.svg",
            TestSetType.Cmc356 => "CMC356_Background.svg",
            TestSetType.Cmc430 => "CMC430_Background.svg",
            TestSetType.Cmc500 => GetCmc500Background(),
            _ => "Placeholder.svg"
        };
    }

    /// <summary>
    /// For CMC500 the background is different if it's 6/6 or 12/12
    /// </summary>
    private string? GetCmc500Background()
    {
        // Reads the first three characters of DeviceOptions, so the string must be at least three
        // characters long or the range throws. For example, options beginning with UHH select the
        // UHH/USH background.
        var withoutLast4 = TestSetConfig!.TestSet.DeviceOptions[..3];
        if (withoutLast4 is "USH" or "UHH")
            return "CMC500_Background_UHH_USH.svg";

        withoutLast4 = TestSetConfig.TestSet.DeviceOptions[..3];
        // Prefixes outside both sets fall through to Placeholder.svg.
        if (withoutLast4 is "UHX" or "USX" or "VHX")
            return "CMC500_Background_UHX_USX_VHX.svg";

        return "Placeholder.svg";
    }

    #region Setting images

    private string GetVoltageOutput1Header()
    {
        // The first voltage header exists for all five handled types; Cmc500 uses its A header
        // file.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Voltage_Header.svg",
            TestSetType.Cmc353 => "CMC353_Voltage_Header.svg",
            TestSetType.Cmc356 => "CMC356_Voltage_Header.svg",
            TestSetType.Cmc430 => "CMC430_Voltage_Header.svg",
            TestSetType.Cmc500 => "CMC500_A_Header.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput2Header()
    {
        // Only Cmc430 and Cmc500 have a second voltage slot; other types receive an empty string.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc430 => "CMC430_Voltage_Header.svg",
            TestSetType.Cmc500 => "CMC500_B_Header.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput3Header()
    {
        // A third voltage slot exists only for Cmc500.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_Header.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput1Header()
    {
        // Cmc500 uses the same A header file here as for its first voltage slot.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputA_Header.svg",
            TestSetType.Cmc353 => "CMC353_Current_Header.svg",
            TestSetType.Cmc356 => "CMC356_CurrentOutputA_Header.svg",
            TestSetType.Cmc430 => "CMC430_Current_Header.svg",
            TestSetType.Cmc500 => "CMC500_A_Header.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput1NHeader()
    {
        // CMC256+, CMC353, CMC356 do not have an "A" Header
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_A_Header.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput2Header()
    {
        // Cmc353 and Cmc430 are listed with an empty string, the same result as the default arm.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputB_Header.svg",
            TestSetType.Cmc353 => "",
            TestSetType.Cmc356 => "CMC356_CurrentOutputB_Header.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_B_Header.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput3Header()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_Header.svg",
            _ => ""
        };
    }

    #region Backgrounds

    private string GetVoltageOutput1Bg()
    {
        // The first voltage background exists for all five handled types.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Voltage1-3_Background.svg",
            TestSetType.Cmc353 => "CMC353_Voltage1-3_Background.svg",
            TestSetType.Cmc356 => "CMC356_Voltage1-3_Background.svg",
            TestSetType.Cmc430 => "CMC430_Voltage1-3_Background.svg",
            TestSetType.Cmc500 => "CMC500_A_1-3_Voltage_Background.svg",
            _ => ""
        };
    }

    private string GetVoltageOutput2Bg()
    {
        // CMC256+, CMC353, CMC356 do not have 2nd Bg
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc430 => "CMC430_Voltage4-6_Background.svg",
            TestSetType.Cmc500 => "CMC500_B_Voltage_Background.svg",
            _ => ""
        };
    }

    private string GetVoltageOutput3Bg()
    {
        // CMC256+, CMC353, CMC356 do not have 3rd Bg
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_Voltage_Background.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput1Bg()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputA_Background.svg",
            TestSetType.Cmc353 => "CMC353_Current1-3_Background.svg",
            TestSetType.Cmc356 => "CMC356_CurrentOutputA_Background.svg",
            TestSetType.Cmc430 => "CMC430_Current_Background.svg",
            TestSetType.Cmc500 => "CMC500_A_1-3_Current_Background.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput1NBg()
    {
        // Cmc430 has no arm here and falls to the empty default.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Voltage4_Background.svg",
            TestSetType.Cmc353 => "CMC353_Voltage4_Background.svg",
            TestSetType.Cmc356 => "CMC356_Voltage4_Background.svg",
            TestSetType.Cmc500 => "CMC500_A_4_Voltage_Background.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput1NBg()
    {
        // CMC256+, CMC353, CMC356 do not have a N Bg
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_A_4_Current_Background.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput2Bg()
    {
        // CMC353, CMC430 do not have 2nd Bg
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputB_Background.svg",
            TestSetType.Cmc353 => "",
            TestSetType.Cmc356 => "CMC356_CurrentOutputB_Background.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_B_Current_Background.svg",
            _ => ""
        };
    }

    private string GetCurrentOutput3Bg()
    {
        // CMC256+, CMC353, CMC356, CMC430 do not have 3rd Bg
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_Current_Background.svg",
            _ => ""
        };
    }

    #endregion

    private string GetVoltageOutput1()
    {
        // Cmc500 voltage and current slots share files, so slot A of both kinds shows
        // CMC500_A_1-3.svg.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Voltage1-3.svg",
            TestSetType.Cmc353 => "CMC353_Voltage1-3.svg",
            TestSetType.Cmc356 => "CMC356_Voltage1-3.svg",
            TestSetType.Cmc430 => "CMC430_Voltage1-3.svg",
            TestSetType.Cmc500 => "CMC500_A_1-3.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput2()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc430 => "CMC430_Voltage4-6.svg",
            TestSetType.Cmc500 => "CMC500_B_1-3.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput3()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_1-3.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput1()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputA.svg",
            TestSetType.Cmc353 => "CMC353_Current1-3.svg",
            TestSetType.Cmc356 => "CMC356_CurrentOutputA.svg",
            TestSetType.Cmc430 => "CMC430_Current1-3.svg",
            TestSetType.Cmc500 => "CMC500_A_1-3.svg",
            _ => ""
        };
    }

    private string? GetVoltageOutput1N()
    {
        // Cmc430 falls to the empty default here too, like GetVoltageOutput1NBg.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_Voltage4.svg",
            TestSetType.Cmc353 => "CMC353_Voltage4.svg",
            TestSetType.Cmc356 => "CMC356_Voltage4.svg",
            TestSetType.Cmc500 => "CMC500_A_4.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput1N()
    {
        // CMC256+, CMC353, CMC356 do not have a N output
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_A_4.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput2()
    {
        // Same pattern as GetCurrentOutput2Bg, with explicit empty strings for Cmc353 and Cmc430.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_CurrentOutputB.svg",
            TestSetType.Cmc353 => "",
            TestSetType.Cmc356 => "CMC356_CurrentOutputB.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_B_1-3.svg",
            _ => ""
        };
    }

    private string? GetCurrentOutput3()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc500 => "CMC500_C_1-3.svg",
            _ => ""
        };
    }

    private string? GetBinaryOutputHeader()
    {
        // The binary output and input getters cover all five handled types with one file per
        // indicator, except the Cmc430 gaps below.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryOutputs_Header.svg",
            TestSetType.Cmc353 => "CMC353_BinaryOutputs_Header.svg",
            TestSetType.Cmc356 => "CMC356_BinaryOutputs_Header.svg",
            TestSetType.Cmc430 => "CMC430_BinaryOutputs_Header.svg",
            TestSetType.Cmc500 => "CMC500_BinaryOutputs_Header.svg",
            _ => ""
        };
    }

    private string? GetBinaryOutput1()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryOutputs_Output1.svg",
            TestSetType.Cmc353 => "CMC353_BinaryOutputs_Output1.svg",
            TestSetType.Cmc356 => "CMC356_BinaryOutputs_Output1.svg",
            TestSetType.Cmc430 => "CMC430_BinaryOutputs_Output1.svg",
            TestSetType.Cmc500 => "CMC500_BinaryOutputs_Output1.svg",
            _ => ""
        };
    }

    private string? GetBinaryOutput2()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryOutputs_Output2.svg",
            TestSetType.Cmc353 => "CMC353_BinaryOutputs_Output2.svg",
            TestSetType.Cmc356 => "CMC356_BinaryOutputs_Output2.svg",
            TestSetType.Cmc430 => "CMC430_BinaryOutputs_Output2.svg",
            TestSetType.Cmc500 => "CMC500_BinaryOutputs_Output2.svg",
            _ => ""
        };
    }

    private string? GetBinaryOutput3()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryOutputs_Output3.svg",
            TestSetType.Cmc353 => "CMC353_BinaryOutputs_Output3.svg",
            TestSetType.Cmc356 => "CMC356_BinaryOutputs_Output3.svg",
            TestSetType.Cmc430 => "CMC430_BinaryOutputs_Output3.svg",
            TestSetType.Cmc500 => "CMC500_BinaryOutputs_Output3.svg",
            _ => ""
        };
    }

    private string? GetBinaryOutput4()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryOutputs_Output4.svg",
            TestSetType.Cmc353 => "CMC353_BinaryOutputs_Output4.svg",
            TestSetType.Cmc356 => "CMC356_BinaryOutputs_Output4.svg",
            TestSetType.Cmc430 => "CMC430_BinaryOutputs_Output4.svg",
            TestSetType.Cmc500 => "CMC500_BinaryOutputs_Output4.svg",
            _ => ""
        };
    }

    private string? GetBinaryInputHeader()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Header.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Header.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Header.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Header.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Header.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput1()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input1.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input1.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input1.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input1.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input1.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput2()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input2.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input2.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input2.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input2.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input2.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput3()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input3.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input3.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input3.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input3.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input3.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput4()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input4.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input4.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input4.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input4.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input4.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput5()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input5.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input5.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input5.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input5.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input5.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput6()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input6.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input6.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input6.svg",
            TestSetType.Cmc430 => "CMC430_BinaryInputs_Input6.svg",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input6.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput7()
    {
        // Cmc430 gets an empty string for inputs 7 to 10, so only inputs 1 to 6 have a picture on
        // that type.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input7.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input7.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input7.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input7.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput8()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input8.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input8.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input8.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input8.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput9()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input9.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input9.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input9.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input9.svg",
            _ => ""
        };
    }

    private string? GetBinaryInput10()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_BinaryInputs_Input10.svg",
            TestSetType.Cmc353 => "CMC353_BinaryInputs_Input10.svg",
            TestSetType.Cmc356 => "CMC356_BinaryInputs_Input10.svg",
            TestSetType.Cmc430 => "",
            TestSetType.Cmc500 => "CMC500_BinaryInputs_Input10.svg",
            _ => ""
        };
    }

    private string GetAuxDCSelected()
    {
        // Shown by ShowAuxDC when the configured aux DC voltage is above zero.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_AuxDC_Selected.svg",
            TestSetType.Cmc353 => "CMC353_AuxDC_Selected.svg",
            TestSetType.Cmc356 => "CMC356_AuxDC_Selected.svg",
            TestSetType.Cmc430 => "CMC430_AuxDC_Selected.svg",
            TestSetType.Cmc500 => "CMC500_AuxDC_Selected.svg",
            _ => ""
        };
    }

    private string? GetAuxDCActive()
    {
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_AuxDC_Activated.svg",
            TestSetType.Cmc353 => "CMC353_AuxDC_Activated.svg",
            TestSetType.Cmc356 => "CMC356_AuxDC_Activated.svg",
            TestSetType.Cmc430 => "CMC430_AuxDC_Activated.svg",
            TestSetType.Cmc500 => "CMC500_AuxDC_Activated.svg",
            _ => ""
        };
    }

    private string? GetAuxDCActiveSafe()
    {
        // Only Cmc500 has a distinct file; the other types return the same file as GetAuxDCActive,
        // so both overlays show one picture when both are visible.
        return TestSetConfig!.TestSet.TestSetType switch
        {
            TestSetType.Cmc256Plus => "CMC256plus_AuxDC_Activated.svg",
            TestSetType.Cmc353 => "CMC353_AuxDC_Activated.svg",
            TestSetType.Cmc356 => "CMC356_AuxDC_Activated.svg",
            TestSetType.Cmc430 => "CMC430_AuxDC_Activated.svg",
            TestSetType.Cmc500 => "CMC500_AuxDC_Activated_Safe.svg",
            _ => ""
        };
    }

    #endregion
}
