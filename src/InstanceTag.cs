/*
 * Lets only the first InstanceTag survive and persist across scene loads; later ones destroy their
 * own GameObject in Awake.
 */
using UnityEngine;

public class InstanceTag : MonoBehaviour
{
    private static InstanceTag _instance;
    
    private void Awake()
    {
        // 如果已有实例，销毁自身
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps the duplicate from overwriting _instance or being marked
            // persistent.
            return;
        }
        
        // 设置为主实例和持久化对象
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
    
    private void OnDestroy()
    {
        // 如果主实例被销毁，清除静态引用
        if (_instance == this)
        {
            // Clearing the slot lets a later InstanceTag become the kept one.
            _instance = null;
        }
    }
}
