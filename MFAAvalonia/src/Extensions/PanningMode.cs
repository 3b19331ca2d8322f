namespace MFAAvalonia.Extensions;

/// <summary>
/// Members take implicit values in declaration order, so an unset value is VerticalOnly; reordering
/// changes the numbers.
/// </summary>
public enum PanningMode
{
    /// <summary>
    /// viewport can be Panned by touch, mouse, or stylus only when Extent height larger than viewport height
    /// </summary>
    VerticalOnly,
 
    /// <summary>
    /// viewport can be Panned by touch, mouse, or stylus only when Extent width larger than viewport width
    /// </summary>
    HorizontalOnly,
 
    /// <summary>
    /// viewport can be panned by touch, mouse, or stylus when either Extent height or Extent width larger than viewport Height or Width
    /// </summary>
    Both,
}
