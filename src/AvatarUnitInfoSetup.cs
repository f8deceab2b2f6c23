using UnityEngine;

/// <summary>
/// The model shown in the info windows: one child model per unit and per structure type, of which
/// only the asked one is active.
/// </summary>
public class AvatarUnitInfoSetup : MonoBehaviour
{
	[SerializeField] [EnumArrayMap(typeof(UNITS))] GameObject[] mUnitModels;
	[SerializeField] [EnumArrayMap(typeof(STRUCTURES))] GameObject[] mStructureModels;

	public void UnitModelSetup(UNITS unitType)
	{
		ModelShow(mUnitModels, (int)unitType);
		ModelShow(mStructureModels, -1);
	}

	public void UnitModelSetup(STRUCTURES structType)
	{
		ModelShow(mUnitModels, -1);
		ModelShow(mStructureModels, (int)structType);
	}

	void ModelShow(GameObject[] models, int idx)
	{
		for (int i = 0; i < models.Length; ++i)
			models[i].SetActive(i == idx);
	}
}
