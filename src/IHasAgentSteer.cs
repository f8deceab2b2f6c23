/// <summary>
/// Anything the steering helpers can read an agent from.
/// </summary>
public interface IHasAgentSteer
{
	AgentSteer agentSteer { get; }
}
