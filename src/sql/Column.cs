/*
 * Database column metadata whose identity is its schema, table and name.
 */
using System;

namespace jp.torlatix.sql {
  public class Column {
    public string Schema { get; set; }
    public string Table { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public decimal? Size { get; set; }
    public string isNullable { get; set; }
    public bool isPrimaryKey { get; set; }

    /// <summary>
    /// Type, Size, nullability and the key flag are ignored, and string comparison is
    /// case-sensitive, so two columns that differ only in letter case are distinct.
    /// </summary>
    public override bool Equals(object obj) {
      if (this == obj) {
        return true;
      }
      if (!(obj is Column)) {
        return false;
      }
      Column target = (Column)obj;
      if (this.Schema.Equals(target.Schema) &&
        this.Table.Equals(target.Table) &&
        this.Name.Equals(target.Name)
      ) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Sums the same three hash codes that Equals compares, so equal columns hash alike.
    /// </summary>
    public override int GetHashCode() {
      return this.Schema.GetHashCode() + this.Table.GetHashCode() + this.Name.GetHashCode();
    }
  }
}
