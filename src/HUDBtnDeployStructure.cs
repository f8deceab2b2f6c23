/// <summary>
/// HUDBtnDeploy closed for structures, so that Unity can attach it.
/// </summary>
public class HUDBtnDeployStructure : HUDBtnDeploy<STRUCTURES>
{
}
