namespace ImageGear.Windows.Forms {

  /// <summary>
  /// Specifies whether color profiles are applied.
  /// </summary>
  public enum ImGearColorProfileActivationMode {
    /// <summary>
    /// The mode is not defined.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Color profiles are not applied.
    /// </summary>
    Disable = 1,
    /// <summary>
    /// Color profiles are applied.
    /// </summary>
    Enable = 2,
  }
}
