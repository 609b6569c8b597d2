/*
 * Database driver entry identified by its invariant name; Name plays no part in equality.
 */
using System;

namespace jp.torlatix.sql {
  public class Driver {
    public string Name { get; set; }
    public string Invariant { get; set; }
    /// <summary>
    /// Both start empty rather than null, so Equals and GetHashCode can call into Invariant at
    /// once.
    /// </summary>
    public Driver() {
      Name = "";
      Invariant = "";
    }
    public override bool Equals(object obj) {
      if (this == obj) {
        return true;
      }
      if (!(obj is Driver)) {
        return false;
      }
      Driver Target = (Driver)obj;
      if (this.Invariant.Equals(Target.Invariant)) {
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      return this.Invariant.GetHashCode();
    }
  }
}
