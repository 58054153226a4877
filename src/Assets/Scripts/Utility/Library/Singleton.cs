using UnityEngine;

/// <summary>
/// 씬에 하나만 있는 컴포넌트, 없으면 Instance 는 null
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // The scene search covers a read before Awake and a destroyed instance.
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }

    protected void Awake()
    {
        instance = this as T;
    }
}
