/*
 * Database schema holding a bindable table list, equal to another schema when their names match.
 */
using System.ComponentModel;

namespace jp.torlatix.sql {
  public class Schema {
    public string Name { get; set; }
    public BindingList<Table> TableList { get; set; }
    public Schema() {
      Name = "";
      TableList = new BindingList<Table>();
    }
    public override bool Equals(object obj) {
      if (this == obj) {
        return true;
      }
      if (!(obj is Schema)) {
        return false;
      }
      Schema Target = (Schema)obj;
      // String == compares values, so the TableList contents never affect equality or the hash.
      if (this.Name == Target.Name) {
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      return this.Name.GetHashCode();
    }
  }
}
