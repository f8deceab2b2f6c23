// Stand-in for Vectrosity's LineType, Joins and EndCap: how a line's points join and end.
namespace Vectrosity
{
	/// <summary>Continuous: each point joins the next; Discrete: the points go by pairs.</summary>
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld, None }

	public enum EndCap { Front, Back, Both, Mirror, None }
}
