/*
 * Contract for scroll list entries: a settable item index and a read-only bound height.
 */
using UnityEngine;

public interface IScrollItem
{
	int itmIdx {get;set;}
	float boundH {get;}
}
