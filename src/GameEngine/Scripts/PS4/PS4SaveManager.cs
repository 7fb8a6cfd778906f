/// <summary>
/// Persistent singleton that declares no members of its own.
/// </summary>
public class PS4SaveManager : PersistentSingleton<PS4SaveManager> {

}
