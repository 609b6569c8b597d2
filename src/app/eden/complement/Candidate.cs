/*
 * A completion candidate whose equality, hash and ordering all depend on Word and Type together.
 */
using System;

namespace jp.torlatix.app.eden.complement
{
	public class Candidate
		: IComparable<Candidate>
	{
		public string Word { get; set; }
		public string Type { get; set; }

		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			if (!(obj is Candidate))
				return false;
			Candidate ins = (Candidate)obj;
			if (Word == ins.Word && Type == ins.Type)
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			// A null Word or Type makes this throw.
			return Word.GetHashCode() + Type.GetHashCode();
		}

		/// <summary>
		/// Sorts by Word first and uses Type only to break ties between equal words.
		/// </summary>
		public int CompareTo(Candidate other)
		{
			int diff = this.Word.CompareTo(other.Word);
			if (diff == 0)
				diff = this.Type.CompareTo(other.Type);
			return diff;
		}
	}
}
