namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// How far a test set picture is enlarged and shifted to bring one group of connectors into view.
/// </summary>
public class ZoomSettings
{
    public double ZoomInScale { get; set; } = 1;

    public double OffsetX { get; set; }

    public double OffsetY { get; set; }
}

/// <summary>
/// The group of connectors a test set picture zooms to; None shows the whole front panel.
/// </summary>
public enum ZoomType
{
    None,
    AnalogOutputs,
    AuxDC,
    BinaryInputs,
    BinaryOutputs,
}
