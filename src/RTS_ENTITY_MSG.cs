/*
 * RTS entity messages for shooter setup, hold stance and ground position lookup.
 */
using UnityEngine;

public enum RTS_ENTITY_MSG
{
	SHOOTER_INIT_PRI,
	SHOOTER_INIT_SEC,
	STANCE_SET_HOLD,
	POSITION_GROUND_GET,
}
