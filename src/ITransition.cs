/// <summary>
/// A scene transition effect driven by SceneMgr: start, per-frame ratio update and done, for each
/// direction, then UnInit when replaced.
/// </summary>
public interface ITransition
{
	void OnTransitionInStart();
	void OnTransitionInUpdate(float curRatio);
	void OnTransitionInDone();

	void OnTransitionOutStart();
	void OnTransitionOutUpdate(float curRatio);
	void OnTransitionOutDone();

	void UnInit();
}
