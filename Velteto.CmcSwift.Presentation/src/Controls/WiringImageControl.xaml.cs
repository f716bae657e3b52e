/*
 * Shows a wiring diagram for one analog output signal and places short phase-name labels around
 * it. ShowWringImage stores the signal's config and the test set type. It then builds an embedded
 * SVG resource path from four keys: the wiring image index, the test set type, the signal type and
 * the channel index. After that it calls PositionLabels, which also runs from the size-changed
 * handler. PositionLabels hides all nine labels and makes the center grid column as wide as the
 * image is tall. After a short delay it writes one text per label slot for the stored index and
 * shows only the labels whose text is not empty. The fields selectedConfig and testSetType carry
 * state between these calls, so no label is placed until ShowWringImage has run at least once.
 */
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velteto.CmcSwift.Presentation.Controls;

public partial class WiringImageControl : ContentView
{
    /// <summary>
    /// Holds label1 to label9 in slot order, so PositionLabels can hide or show them as a group.
    /// The order matches the name1 to name9 parameters of SetNames.
    /// </summary>
    private readonly IReadOnlyList<Label> labels;
    /// <summary>
    /// Stays null until ShowWringImage runs, and while it is null PositionLabels does nothing.
    /// Clear resets only the image source and leaves this field as it is.
    /// </summary>
    private AnalogOutputConfig? selectedConfig;
    /// <summary>
    /// Set only by ShowWringImage. PositionLabels reads it to choose among layouts for indexes
    /// whose diagram differs by test set, such as 0, 13, 14, 18, 19 and 56.
    /// </summary>
    private TestSetType testSetType;

    public WiringImageControl()
    {
        // Must come before the list below, because InitializeComponent assigns the named XAML
        // elements label1 to label9, wiringImage and centerColumn; before it runs they are null.
        InitializeComponent();

        this.labels =
        [
            label1,
            label2,
            label3,
            label4,
            label5,
            label6,
            label7,
            label8,
            label9
        ];
    }

    public void Clear()
    {
        if (wiringImage is not null)
        {
            // Only the image goes away; label texts, label visibility and both stored fields keep
            // their values from the last ShowWringImage call.
            wiringImage.Source = null;
        }
    }

    public void ShowWringImage(IAnalogOutputSignal signal, TestSetType testSetType)
    {
        // Both fields are stored before the source changes, so every later PositionLabels run
        // reads this signal's values, whether it is the direct call below or one started by a
        // resize.
        selectedConfig = signal.Config;
        this.testSetType = testSetType;

        wiringImage.Source = GetWiringImagePath(signal, testSetType);

        // Also called directly because a new source may keep the image's size, and then no
        // size-changed event would come to refresh the labels.
        PositionLabels();
    }

    private void WiringImageSizeChanged(object? sender, EventArgs e)
    {
        // Runs on every resize because the center column width comes from the image height.
        PositionLabels();
    }

    /// <summary>
    /// Example: index 17 on a Cmc353 with channel index 1 gives "Wiring_17_2_353.svg", returned as
    /// "Velteto.CmcSwift.Presentation.Resources.WiringImages.Wiring_17_2_353.svg". When no arm
    /// matches, the result is the bare "Placeholder.svg" with no prefix, so this method always
    /// returns a non-null string.
    /// </summary>
    private static string? GetWiringImagePath(IAnalogOutputSignal signal, TestSetType testSetType)
    {
        var result = TryGetWiringImageFileName((signal.Config.WiringImageIndex, testSetType, signal.SignalType, signal.ConfigChannelIndex));
        if (!string.IsNullOrEmpty(result))
        {
            return "Velteto.CmcSwift.Presentation.Resources.WiringImages." + result;
        }

        return "Placeholder.svg";
    }

    /// <summary>
    /// Arms are tried from top to bottom, so an arm for a specific test set must stay above the
    /// wildcard arm for the same index; for example (13, Cmc430) is matched before (13, _). Signal
    /// type matters only for index 0, and channel index only for 17 and 1007. Some keys reach the
    /// null arm and so show the placeholder: index 0 on a test set other than Cmc430 or Cmc353
    /// unless the signal type is V, and index 0 on a Cmc353 unless the signal type is V or I.
    /// Indexes 17 or 1007 with a channel index other than 0 or 1 also reach it.
    /// </summary>
    private static string? TryGetWiringImageFileName((int Index, TestSetType TestSetType, SignalType SignalType, int ChannelIndex) context) => context switch
    {
        (0, TestSetType.Cmc430, _, _) => "Wiring_430_0.svg",
        (0, TestSetType.Cmc353, SignalType.V, _) => "Wiring_353_0_Voltage.svg",
        (0, TestSetType.Cmc353, SignalType.I, _) => "Wiring_353_0_Current.svg",
        (0, _, SignalType.V, _) => "Wiring_00_Voltage.svg",
        (1, _, _, _) => "Wiring_430_1.svg",

        (4, TestSetType.Cmc353, _, _) => "Wiring_04_353.svg",
        (4, _, _, _) => "Wiring_04.svg",

        (5, _, _, _) => "Wiring_05.svg",
        (7, _, _, _) => "Wiring_07.svg",
        (10, _, _, _) => "Wiring_10.svg",
        (11, _, _, _) => "Wiring_11.svg",
        (12, _, _, _) => "Wiring_430_12.svg",

        (13, TestSetType.Cmc353, _, _) => "Wiring_13_353.svg",
        (13, TestSetType.Cmc430, _, _) => "Wiring_430_13.svg",
        (13, _, _, _) => "Wiring_13.svg",
        (14, TestSetType.Cmc353, _, _) => "Wiring_14_353.svg",
        (14, _, _, _) => "Wiring_14.svg",
        (17, TestSetType.Cmc353, _, 0) => "Wiring_17_1_353.svg",
        (17, TestSetType.Cmc353, _, 1) => "Wiring_17_2_353.svg",
        (17, _, _, 0) => "Wiring_17_1.svg",
        (17, _, _, 1) => "Wiring_17_2.svg",
        (18, TestSetType.Cmc430, _, _) => "Wiring_430_18.svg",
        (18, _, _, _) => "Wiring_18.svg",
        (19, TestSetType.Cmc430, _, _) => "Wiring_430_19.svg",
        (19, _, _, _) => "Wiring_19.svg",
        (20, _, _, _) => "Wiring_20.svg",
        (21, _, _, _) => "Wiring_21.svg",
        (37, _, _, _) => "Wiring_37.svg",

        (40, _, _, _) => "Wiring_40.svg",

        (42, _, _, _) => "Wiring_42.svg",
        (43, _, _, _) => "Wiring_43.svg",
        (44, _, _, _) => "Wiring_44.svg",
        (45, _, _, _) => "Wiring_45.svg",
        (47, _, _, _) => "Wiring_47.svg",
        (48, _, _, _) => "Wiring_48.svg",
        (51, _, _, _) => "Wiring_51.svg",
        (52, _, _, _) => "Wiring_52.svg",
        (54, _, _, _) => "Wiring_430_54.svg",
        (55, _, _, _) => "Wiring_430_55.svg",
        (56, TestSetType.Cmc430, _, _) => "Wiring_430_56.svg",
        (56, _, _, _) => "Wiring_56.svg",

        (1002, _, _, _) => "Wiring_500_1002.svg",
        (1003, _, _, _) => "Wiring_500_1003.svg",
        (1004, _, _, _) => "Wiring_500_1004.svg",
        (1006, _, _, _) => "Wiring_500_1006.svg",
        (1007, _, _, 0) => "Wiring_500_1007_1.svg",
        (1007, _, _, 1) => "Wiring_500_1007_2.svg",
        (1008, _, _, _) => "Wiring_500_1008.svg",
        (1009, _, _, _) => "Wiring_500_1009.svg",

        (1501, _, _, _) => "Wiring_500_1501.svg",
        (1503, _, _, _) => "Wiring_500_1503.svg",
        (1505, _, _, _) => "Wiring_500_1505.svg",
        (1506, _, _, _) => "Wiring_500_1506.svg",

        (1511, _, _, _) => "Wiring_500_1511.svg",
        (1512, _, _, _) => "Wiring_500_1512.svg",
        (1513, _, _, _) => "Wiring_500_1513.svg",
        (1514, _, _, _) => "Wiring_500_1514.svg",
        (1516, _, _, _) => "Wiring_500_1516.svg",
        (1517, _, _, _) => "Wiring_500_1517.svg",
        (1520, _, _, _) => "Wiring_500_1520.svg",
        (1521, _, _, _) => "Wiring_500_1521.svg",
        (1525, _, _, _) => "Wiring_500_1525.svg",
        (1526, _, _, _) => "Wiring_500_1526.svg",

        (2002, _, _, _) => "Wiring_500_2002.svg",
        (2003, _, _, _) => "Wiring_500_2003.svg",
        (2004, _, _, _) => "Wiring_500_2004.svg",

        (2503, _, _, _) => "Wiring_500_2503.svg",
        (2505, _, _, _) => "Wiring_500_2505.svg",
        (2506, _, _, _) => "Wiring_500_2506.svg",
        (2507, _, _, _) => "Wiring_500_2507.svg",
        (2508, _, _, _) => "Wiring_500_2508.svg",
        (2509, _, _, _) => "Wiring_500_2509.svg",
        (2518, _, _, _) => "Wiring_500_2518.svg",
        (2519, _, _, _) => "Wiring_500_2519.svg",
        (2523, _, _, _) => "Wiring_500_2523.svg",
        (2524, _, _, _) => "Wiring_500_2524.svg",
        (2527, _, _, _) => "Wiring_500_2527.svg",
        (2528, _, _, _) => "Wiring_500_2528.svg",

        (3507, _, _, _) => "Wiring_500_3507.svg",
        (3508, _, _, _) => "Wiring_500_3508.svg",
        (3509, _, _, _) => "Wiring_500_3509.svg",

        _ => null,
    };

    /// <summary>
    /// Because this is async void, a resize during the delay starts a second run alongside the
    /// first. Each run rewrites all nine texts from the fields as they are when it resumes, so the
    /// run that finishes last sets what is shown.
    /// </summary>
    private async void PositionLabels()
    {
        // Exits before any change when no signal has been shown yet or the image has no height.
        // MAUI reports -1 for an element that has not been laid out, and the <= 0 test covers
        // that.
        if (selectedConfig is null || wiringImage.Height <= 0)
        {
            return;
        }

        // The labels are hidden before the column width changes, so none show old names in the
        // wrong place while the layout moves.
        foreach (Label label in this.labels)
        {
            label.IsVisible = false;
        }

        // Keeps the diagram area square; an image 300 units tall gets a center column 300 units
        // wide.
        centerColumn.Width = new GridLength(wiringImage.Height);

        // The await gives the UI thread's loop about 50 ms to lay out the new column width. The
        // rest of the method resumes on the same synchronization context, which the label writes
        // below need.
        await Task.Delay(50);

        // Each case lists names for slots 1 upward in the order the diagram needs, and an empty
        // string leaves that slot hidden. The cases cover the same indexes as
        // TryGetWiringImageFileName. A new diagram index needs an arm there and a case here;
        // otherwise the labels keep the previous texts and the last loop shows them again.
        switch (selectedConfig.WiringImageIndex)
        {
            case 0:
                // The Cmc430 diagram for index 0 starts its L1, L2, L3, N labels at slot 2, and
                // the other test sets start them at slot 3.
                if (testSetType == TestSetType.Cmc430)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                }
                else
                {
                    SetNames("", "", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                }
                break;
            case 1:
                SetNames("", "", PhaseConfig.PhaseNameL, "", PhaseConfig.PhaseNameN);
                break;
            case 4:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 5:
                SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 7:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 10:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 11:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 12:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 13:
                // Index 13 has three layouts. Cmc430 leaves slot 6 blank and puts VN in slot 7.
                // Cmc353 puts VN in slot 5 before N in slot 6. Any other test set starts at slot 1
                // and uses N twice, in slots 4 and 6.
                if (testSetType == TestSetType.Cmc430)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN, "", PhaseConfig.PhaseNameVN);
                }
                else if (testSetType == TestSetType.Cmc353)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameVN, PhaseConfig.PhaseNameN);
                }
                else
                {
                    SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameVN, PhaseConfig.PhaseNameN);
                }
                break;
            case 14:
                // Cmc353 swaps L and N in slots 4 and 5 compared with the other test sets.
                if (testSetType == TestSetType.Cmc353)
                {
                    SetNames("", "", "", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                }
                else
                {
                    SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                }
                break;
            case 17:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 18:
                if (testSetType == TestSetType.Cmc430)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                }
                else
                {
                    SetNames("", "", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                }
                break;
            case 19:
                // On test sets other than Cmc430 the names run in reverse, N, L3, L2, L1, starting
                // at slot 1.
                if (testSetType == TestSetType.Cmc430)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                }
                else
                {
                    SetNames(PhaseConfig.PhaseNameN, PhaseConfig.PhaseName3, PhaseConfig.PhaseName2, PhaseConfig.PhaseName1);
                }
                break;
            case 20:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 21:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 37:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            // N fills both slot 4 and slot 5, and IN goes in slot 6.
            case 40:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameIN);
                break;
            case 42:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 43:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 44:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 45:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 47:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 48:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 51:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 52:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 54:
                SetNames("", PhaseConfig.PhaseNameL, "", PhaseConfig.PhaseNameN);
                break;
            case 55:
                SetNames("", PhaseConfig.PhaseNameL, "", PhaseConfig.PhaseNameN);
                break;
            case 56:
                // This is the only case that fills slots 7 to 9; on Cmc430, slots 5 and 6 stay
                // blank and N1, N2, N3 follow.
                if (testSetType == TestSetType.Cmc430)
                {
                    SetNames("", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, "", "", PhaseConfig.PhaseNameN1, PhaseConfig.PhaseNameN2, PhaseConfig.PhaseNameN3);
                }
                else
                {
                    SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                }
                break;
            case 1002:
                SetNames(PhaseConfig.PhaseNameN, PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3);
                break;
            case 1003:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 1004:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1006:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1007:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            // The neutrals run in reverse order, N3, N2, N1, in slots 4 to 6, the same pattern as
            // cases 1512 and 2528.
            case 1008:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN3, PhaseConfig.PhaseNameN2, PhaseConfig.PhaseNameN1);
                break;
            case 1009:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 1501:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1503:
                SetNames(PhaseConfig.PhaseNameN, PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3);
                break;
            case 1505:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 1506:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1511:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 1512:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN3, PhaseConfig.PhaseNameN2, PhaseConfig.PhaseNameN1);
                break;
            case 1513:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1514:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1516:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 1517:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1520:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 1521:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 1525:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 1526:
                SetNames("", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            // The phases run in reverse, L3, L2, L1, followed by N, as in cases 2503 and 2507.
            case 2002:
                SetNames(PhaseConfig.PhaseName3, PhaseConfig.PhaseName2, PhaseConfig.PhaseName1, PhaseConfig.PhaseNameN);
                break;
            case 2003:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2004:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 2503:
                SetNames(PhaseConfig.PhaseName3, PhaseConfig.PhaseName2, PhaseConfig.PhaseName1, PhaseConfig.PhaseNameN);
                break;
            case 2505:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2506:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 2507:
                SetNames(PhaseConfig.PhaseName3, PhaseConfig.PhaseName2, PhaseConfig.PhaseName1, PhaseConfig.PhaseNameN);
                break;
            case 2508:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 2509:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2518:
                SetNames("", "", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 2519:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2523:
                SetNames("", "", PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN);
                break;
            case 2524:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2527:
                SetNames("", "", "", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
            case 2528:
                SetNames(PhaseConfig.PhaseName1, PhaseConfig.PhaseName2, PhaseConfig.PhaseName3, PhaseConfig.PhaseNameN3, PhaseConfig.PhaseNameN2, PhaseConfig.PhaseNameN1);
                break;
            case 3507:
                SetNames("", PhaseConfig.PhaseName3, PhaseConfig.PhaseName2, PhaseConfig.PhaseName1, PhaseConfig.PhaseNameN);
                break;
            case 3508:
                SetNames("", PhaseConfig.PhaseNameN, PhaseConfig.PhaseNameL);
                break;
            case 3509:
                SetNames("", PhaseConfig.PhaseNameL, PhaseConfig.PhaseNameN);
                break;
        }

        // Text alone decides visibility. For example, SetNames("", "L", "N") shows only label2 and
        // label3.
        foreach (Label label in this.labels.Where(x => !string.IsNullOrEmpty(x.Text)))
        {
            label.IsVisible = true;
        }
    }

    /// <summary>
    /// All nine labels are written on every call, and parameters left out default to "", which
    /// clears slots a previous layout had filled. Case 12, for example, sets label1 to "", label2
    /// to "L", label3 to "N" and label4 to label9 to "".
    /// </summary>
    private void SetNames(string name1, string name2, string name3, string name4 = "", string name5 = "", string name6 = "", string name7 = "", string name8 = "", string name9 = "")
    {
        label1.Text = name1;
        label2.Text = name2;
        label3.Text = name3;
        label4.Text = name4;
        label5.Text = name5;
        label6.Text = name6;
        label7.Text = name7;
        label8.Text = name8;
        label9.Text = name9;
    }

    /// <summary>
    /// The texts written into the label slots. Each property returns a fixed literal, so every
    /// layout uses the same short names, such as "L1" for PhaseName1 and "VN" for PhaseNameVN.
    /// </summary>
    private static class PhaseConfig
    {
        public static string PhaseNameL => "L";

        public static string PhaseNameN => "N";

        public static string PhaseNameN1 => "N1";

        public static string PhaseNameN2 => "N2";

        public static string PhaseNameN3 => "N3";

        public static string PhaseName1 => "L1";

        public static string PhaseName2 => "L2";

        public static string PhaseName3 => "L3";

        public static string PhaseNameIN => "IN";

        public static string PhaseNameVN => "VN";
    }
}
