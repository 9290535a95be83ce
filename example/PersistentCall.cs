using UnityEngine;

/// <summary>
/// Stand-in for a listener that Unity's inspector stores with an argument (target, method, int):
/// kept as a component on the button, so a prefab's clone calls its own target.
/// </summary>
public class PersistentCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public int argument;

    public void Call()
    {
        target.GetType().GetMethod(method).Invoke(target, new object[] { argument });
    }
}
