namespace BRATAZO.Dalie64PlugIn {
  public struct Firmware {
    private byte Main;
    private byte Middle;
    private byte Low;
    /// <summary>
    /// Builds the Firmware structure from an array of bytes
    /// </summary>
    /// <param name="TheData">Minimum 2, maximum 3 bytes array with the firmware
    /// data
    /// </param>
    public void BuildFromArray(byte[] TheData) {
      if (TheData != null) {
        if (TheData.Length == 3) {
          // full custom data
          this.Main = (byte)(TheData[0] & 0xff);
          this.Middle = (byte)(TheData[1] & 0xff);
          this.Low = (byte)(TheData[2] & 0xff);
        } else {
          if (TheData.Length == 2) {
            // reduced firmware data included in device descriptor
            this.Main = (byte)((TheData[0] >> 3) & 0x1f);
            // Middle is five bits: the low three of byte 0 then the top two of byte 1; e.g.
            // 0x0A,0x43 gives Main 1, Middle 9, Low 3.
            this.Middle = (byte)(((TheData[0] & 0x07) << 2) | (((TheData[1] >> 6) & 0x03))); 
            this.Low = (byte)(TheData[1] & 0x3f); 
          }
        }
      }
    }
    public void Reset() {
      this.Low = this.Middle = this.Main = 0;
    }
    /// <summary>
    /// Verify if the Firmware data are not all to zero (uninitialized)
    /// </summary>
    public bool IsValid { get { return this.Main != 0 || this.Middle != 0 || this.Low != 0; } }
    /// <summary>
    /// Verify if the firmware provides the management of the loadable templates.
    /// The flag is always set to false.
    /// </summary>
    public bool HasTemplates { get { return false; } }
    /// <summary>
    /// Verify if the firmware provides the reset of the control gear
    /// </summary>
    public bool HasResetECG { get {
      // True for Main 2 or more, Middle above 3, or exactly 1.2.5+ and 1.3.3+; note Main 0 with
      // Middle 4 also qualifies.
      return ((this.Main > 1) || (
                this.Middle > 3) || ((this.Main == 1) && (
                ((this.Middle == 2) && (this.Low >= 5)) || ((
                this.Middle == 3) && (this.Low >= 3))))); }}
  }
}
