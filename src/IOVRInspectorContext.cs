/// <summary>
/// Contract for inspector contexts, addressed by sub-context ID, for naming, building UI and
/// toggling activity.
/// </summary>
public interface IOVRInspectorContext
{
	void SetContextActive(OVRInspector inspector, int subContextID, bool active);
	void BuildUI(OVRInspector inspector, int subContextID);
	string GetName(int subContextID);
}
