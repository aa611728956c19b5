/*
 * Keeps one shared countdown. AddTime adds seconds and starts counting, and Update subtracts frame
 * time until the value reaches zero, where counting stops and the countdown is clamped to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonTriggerStay : MonoBehaviour
{
    public static ButtonTriggerStay Instance { get; private set; }

    public float timer = 0f;
    public float countdown = 0f;
    public bool isCounting = false;

    private EventSystem eventSystem;

    private void Awake()
    {
        // 单例模式
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance destroys its whole GameObject, so Instance always refers to the
            // first one that woke.
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (isCounting)
        {
            // 计时
            countdown -= Time.deltaTime;

            if(countdown <= 0)
            {
                isCounting = false;
                countdown = 0;
            }
        }
    }

    public void AddTime(float seconds)
    {
        // 检查EventSystem
        if (eventSystem == null && countdown <= 0)
        {
            // EventSystem.current is cached only once, and only while no time is left.
            eventSystem = EventSystem.current;
        }

        // 叠加摸鱼时间
        countdown += seconds;

        // Added time stacks: with 2 s left, AddTime(3) leaves 5 s.
        isCounting = true;
    }

}
