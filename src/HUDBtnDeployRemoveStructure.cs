/// <summary>
/// HUDBtnDeployRemove closed for structures, so that Unity can attach it.
/// </summary>
public class HUDBtnDeployRemoveStructure : HUDBtnDeployRemove<STRUCTURES>
{
}
