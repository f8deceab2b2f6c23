/// <summary>
/// Enter, update or exit handler of a state in StateMachineDelegate.
/// </summary>
public delegate void StateDelegate();
