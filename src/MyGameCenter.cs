/*
 * Holds sign-in result fields for a game-center login and runs a timeout. Update adds frame time
 * until TimeOutDuration (3 seconds by default) has passed, then sets TimeOut and stops counting;
 * ElapseTime is never reset. GetInstance creates a host GameObject when none exists.
 */
using UnityEngine;

public class MyGameCenter : MonoBehaviour
{
    public bool Success = false;
    public bool Ended = false;
    public string PlayerId = string.Empty;
    public string PlayerNickname = string.Empty;
    public string PortailName = string.Empty;
    private float ElapseTime = 0f;
    public float TimeOutDuration = 3f;
    public bool TimeOut = false;
    private static MyGameCenter Instance;

    void Awake()
    {
        Instance = this;
    }

    public static MyGameCenter GetInstance()
    {
        if (Instance == null)
        {
            Instance = new GameObject("MyGameCenter").AddComponent<MyGameCenter>();
        }
        return Instance;
    }

    void Update()
    {
        if (TimeOut)
        {
            return;
        }
        ElapseTime += Time.deltaTime;
        if (ElapseTime > TimeOutDuration)
        {
            TimeOut = true;
        }
    }


}
