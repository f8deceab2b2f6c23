/// <summary>
/// Input states; INVALID is 0, so an unset value of this type reads INVALID.
/// </summary>
public enum RTSInputContext
{
	INVALID,
	IDLE,
	HOLD_BEGIN,
	DRAG_BEGIN,
	DRAG,
	DROP,
	SELECT,
	CAM_ZOOM,
	CAM_PAN,
	ROTATE,
	STRUCTURE_ROTATE,
	SWIPE_RELEASE,
}
