using UnityEngine;

/// <summary>
/// Inspector attribute holding the enum's names, minus those with negative values.
/// </summary>
public class EnumArrayMapAttribute : PropertyAttribute 
{
	public readonly string[] mEnumNames;
	
	/////////////////////////////
	// PUBLIC
	/////////////////////////////
	public EnumArrayMapAttribute(System.Type enumType)
	{
		// A non-enum type leaves mEnumNames null.
		if (!enumType.IsEnum)
		{
			Debug.LogError("Type must be an enum!");
			return;
		}
		
		mEnumNames = System.Enum.GetNames(enumType);
		
		System.Collections.Generic.List<string> enumNamesTmp = new System.Collections.Generic.List<string>(mEnumNames);
		// Counting down keeps RemoveAt from shifting names not yet visited.
		for (int i= enumNamesTmp.Count-1; i >= 0; i--)
		{
            // Ignore PLACE_HOLDER enums,
		    // Filter only for negative vals as they have extended meaning in DELAY_CODE
			int expectedVal = (int)System.Enum.Parse(enumType, enumNamesTmp[i]);
			if (expectedVal < 0)
			{
				enumNamesTmp.RemoveAt(i);
			}
		}
		
		mEnumNames = enumNamesTmp.ToArray();
	}
}
