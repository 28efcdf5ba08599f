/*
 * Boots the game from one MonoBehaviour. Awake keeps the screen awake, routes Unity log messages
 * to LogHelper, starts analytics and initializes managers in a fixed order, setting IsStart only
 * after all of them have run. Every frame, Update drives Global timers, runs work queued on
 * MainLooper, where NetworkBehaviour posts its network callbacks, and then raises OnFrame.
 */
using System;
using UnityEngine;


using System.Net.Sockets;
using Stateless;

using ProjectS;

 public class StartUp : MonoBehaviour
{
	//初始化所有Single
	private void InitMngrs()
	{        
		ResourceLoadMgr.Instance.Init();
		ResourceMgr.Instance.InitApk();

		GlobalConst.LoadConstDb();


		LogHelper.Log("1");

		Game.Config.ConfigMgr.Instance = new Game.Config.ConfigMgr();
		Game.Config.ConfigMgr.Instance.Init();        

        ScriptMgr.Instance.Init();

		LogHelper.Log("2");

		Net_Message.MsgManager.Instance.Start (ProjectS.Game.Player.Instance.PlayerID);

		LogHelper.Log("3");
		IsStart = true;
	}

	public static System.Action OnFrame;

	public static StartUp Instance = null;
	public bool IsStart{ get; private set; }

	void Awake()
	{
		Instance = this;
		IsStart = false;
        LogHelper.Log("-1");

        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
        UnityEngine.Application.logMessageReceived += LogHelper.LogFromUnity;

        LogHelper.Log("0");
		Game.Statistics.TalkingDataHelper.Instance.StartGame();
		InitMngrs();
	}

	void Start()
	{

	}

	void Update() 
	{
		Global.ScheduleTimer();
		MainLooper.Instance.Scan();
		if(OnFrame!=null)
		{
			OnFrame();
		}
	}

	private void OnApplicationQuit()
	{
		// Closes the analytics session opened in Awake.
		Game.Statistics.TalkingDataHelper.Instance.EndGame();
	}
};
