// Implemented by components that want to know when their Grabber grabs or releases something
public interface IGrabber
{
	/// <summary>
	/// Both calls receive the Grabbable itself.
	/// </summary>
	void OnGrabbed(Grabbable grabbedObject);
	void OnReleased(Grabbable releasedObject);
}
