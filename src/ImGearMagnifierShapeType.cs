namespace ImageGear.Windows.Forms {

  /// <summary>
  /// Specifies the shape of the magnifier.
  /// </summary>
  public enum ImGearMagnifierShapeType {
    /// <summary>
    /// Rectangular magnifier.
    /// </summary>
    Rectangle = 0,
    /// <summary>
    /// Elliptical magnifier.
    /// </summary>
    Ellipse = 1,
  }
}
