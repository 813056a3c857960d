/*
 * Drives one socket connection to a server and turns its traffic into messages handled on Update.
 * RequestConnect only resets state and raises a flag. Update then connects once the state machine
 * prefab has loaded, taking the endpoint from IpPollManager. Socket callbacks set ConnectState,
 * whose setter queues each change for the state machine and netStateNotifyer. Received bytes go to
 * the Decoder, and Update moves its parsed messages into _msgQueue and runs them through the
 * overridable ExcuteMsg, normally one per frame. Update also closes the connection on lost
 * reachability or a stale decoder.LastMsgTime, and times round trips.
 */
using System;
using System.Collections.Generic;
namespace CalvaLor {
	public class TKNetwork : TKBehaviour,ISocketStateListener,IService,NetStateListener {
		public TKNetwork(){
			EnableMsgProcess = true;
			_Connect = new SocketConnection();
		}
		public EConnectState ConnectState {
			get{return _ConnectState;}
			// Every assignment, even of the same value, posts a notification through NotifyState.
			set {
				_ConnectState = value;
				NotifyState((int)value);
			}
		}
		public NetStateNotifyer netStateNotifyer{ get; set; }
		private bool requestOpenConnect;
		private SocketConnection _Connect;
		private EConnectState _ConnectState;
		private VisualFSM netFSM = null;
		public event EventHandler<TKEventArgs> ConnectReadyRaise
		{
			add
			{
				if(_connectReadyRaise == null)
					_connectReadyRaise = value;
				else
					_connectReadyRaise += value;
			}
			remove
			{
				_connectReadyRaise -= value;
			}
		}
		private EventHandler<TKEventArgs> _connectReadyRaise;

		private int m_TimeOutTimes = 6;
		public bool EnableMsgProcess{ get; private set; }
		public Decoder decoder { get; private set; }
		private List<int> _unlockList = new List<int>();
		private List<DecoderData> _msgQueue = new List<DecoderData>();
		private float MsgLockStartTime = 0;
		private float LockTimeOut = 0;
		private long lastTime_CheckNetWorkReachable = 0;
		private bool requestSpeedTest = false;
		private bool _ConnectCacheIpPort = false;
		/// <summary>
		/// Values below 15000 are raised to it, so 5000 sends 15000 while 20000 passes through
		/// unchanged.
		/// </summary>
		public int RecvTimeOut {
			set {
				int v = UnityEngine.Mathf.Max(15000, value);
				if (_Connect != null) {
					_Connect.SetReceiveTimeOut (v);
				}
			}
		}

		private int _Error = (int)1;
		/// <summary>
		/// True means _Error holds 0; the field starts at 1, so Error starts false. Writes swap the
		/// flag atomically with Interlocked.Exchange.
		/// </summary>
		public bool Error {
			get {
				return _Error == 0;
			} private set {
				if (value)
					System.Threading.Interlocked.Exchange (ref _Error, 0);
				else
					System.Threading.Interlocked.Exchange (ref _Error, 1);
			}
		}
		public int NetworkSendFlowCount { get; private set; }
		public int NetworkReceiveFlowCount { get; private set; }
		public int LastSendFlowCount {get; private set; }
		public int LastReceiveFlowCount {get; private set; }
		public int SpeedMsgTime { get; private set; }
		public long StartTestTime { get; private set; }
		public long EndTestTime { get; private set; }
		public Action<int> SpeedMsgCallBack { get; set;}
		private long ConnectTimeFirst = 0;
		private long ConnectTimeEach = 0;
		/// <summary>
		/// Listed message IDs run even while processing is locked and beyond the per-frame limit;
		/// duplicate IDs are ignored.
		/// </summary>
		public void AddToUnlockList (int id)
		{
			if(!_unlockList.Contains(id))
				_unlockList.Add(id);
		}
		
		public void RemoveFromUnlockList (int id)
		{
			_unlockList.Remove(id);
		}

		/// <summary>
		/// Parsed messages join the decoder's own queue and run only after Update fetches them;
		/// with no decoder yet they are dropped.
		/// </summary>
		public void AddParsedMsg(int msgID, object tPackage)
		{
			if (decoder != null && tPackage != null)
			{
				DecoderData packData = new DecoderData();
				packData.msgID = msgID;
				packData.msg = tPackage;
				packData.executed = false;
				decoder.AddToMsgQueue(packData);
			}
		}
		
		public void HandleMessageQueue(List<DecoderData> msgQueue)
		{
			if(msgQueue.Count == 0)
				return;
			
			//单帧执行包的数量上限
			int _maxExecMsgCount = 1;
			int _curExecIndex = 0;
			// index advances only on skipped entries, because RemoveAt shifts the next message
			// into the current slot. Example with queue [A, B, C], processing enabled and only C's
			// ID unlocked: A runs, B is skipped because one message already ran, and C still runs.
			// A message is removed before it executes, so one that throws is lost and still counts
			// toward the limit.
			for(int index = 0; index < msgQueue.Count; )
			{
				DecoderData packData = msgQueue[index];
				//禁止处理封包，但是_unlockList中的除外
				if((_curExecIndex >= _maxExecMsgCount || !EnableMsgProcess) && !_unlockList.Contains (packData.msgID))
				{
					index ++;
					continue;
				}
				
				try 
				{
					msgQueue.RemoveAt(index);	
					ExcuteMsg(packData.msg);
				}
				catch(Exception e)
				{
					Diagnostic.Error("HandleMessageQueue error:" + e);
				}
				
				++ _curExecIndex;
			}
		}
		
		public void Init()
		{
			if (_Connect != null)
			{
				_Connect.Init ();
			}
		}
		
		/// <summary>
		/// Resetting ConnectTimeFirst sends the next InitConnectIpPort without a cached endpoint
		/// back to the host address. RequestConnect does not call this method, so retries that skip
		/// it move on through the poll list.
		/// </summary>
		public void Close()
		{
			ConnectTimeFirst = 0;
			ConnectTimeEach = 0;
			if (_Connect != null)
			{
				_Connect.Close ();
			}
			
			if(decoder != null)
				decoder.Clear();
		}
		
		public bool IsConnected()
		{
			if(_Connect != null)
			{
				return _Connect.IsConnected();
			}
			return false;
		}
		
		#region Implement VisualFSM Interface
		public void OnVisualFSMStateNotify(object sender, EventRaiseEventArgs e)
		{
			//do nothing
		}
		#endregion
		
		#region Override TKBehaviour

		protected override void Awake()
		{
			base.Awake();
			// The state machine is built once and kept across scene loads; Update does not connect
			// until it reports Loaded.
			if(netFSM == null)
			{
				//create state machine
				netFSM = VisualFSM.StartFSM<EConnectState>("prefab/statemachine/net_state_machine", "net_state_machine");
				netFSM.EventRaise += OnVisualFSMStateNotify;
				DontDestroyOnLoad(netFSM.gameObject);
			}
		}

		/// <summary>
		/// A cached ip and port are used first, and _ConnectCacheIpPort is set. If no cached
		/// endpoint is returned, the host address is used on the first attempt, after a cached
		/// attempt, or when the poll list is empty. Otherwise the attempt takes GetNextIpPort, and
		/// the address stays empty with port 0 if that returns none.
		/// </summary>
		public void InitConnectIpPort(out string IpOrUrl,out int Port){
			IpOrUrl = string.Empty;
			Port = 0;
			ConnectTimeEach = TimeUtil.GetLocationTimeStamp();
			IpPort cacheIpPort = IpPollManager.Instance.GetCacheMatchIpPort ();
			//1,null ipPort connect
			if(cacheIpPort.ip != string.Empty && cacheIpPort.port != 0){
				IpOrUrl = cacheIpPort.ip;
				Port = cacheIpPort.port;
				// A nonzero ConnectTimeFirst is what lets SaveCacheIpPort record the endpoint once
				// data is first received.
				ConnectTimeFirst = ConnectTimeEach;
				_ConnectCacheIpPort = true;
				cacheIpPort.apnType = -1;
				if(WelviVio.VersionInfo.BuildMode == "debug"){
					Diagnostic.Log("********************connect by cacheIpPort ={0} {1}********************",IpOrUrl,Port);
				}
			}else if(ConnectTimeFirst == 0 || _ConnectCacheIpPort || IpPollManager.Instance.vecPollIpPortList.Count == 0){//2,null ipPort_First connect
				IpOrUrl = IpPollManager.Instance.GetHostUrl();
				Port = IpPollManager.Instance.GetHostPort();
				if(ConnectTimeFirst == 0){
					ConnectTimeFirst =ConnectTimeEach;
				}
				_ConnectCacheIpPort = false;
				if(WelviVio.VersionInfo.BuildMode == "debug"){
					Diagnostic.Log("********************connect by HostUrl ={0} {1}********************",IpOrUrl,Port);
				}
			}
			//3 map normal connect
			else{
				IpPort nextIpPort = IpPollManager.Instance.GetNextIpPort();
				if(nextIpPort.ip != string.Empty && nextIpPort.port !=0){
					IpOrUrl = nextIpPort.ip;
					Port = nextIpPort.port;
				}else {
					Diagnostic.Log("TKNetWork InitConnectIpPort GetNextIpPort is null");
				}
				_ConnectCacheIpPort = false;
				if(WelviVio.VersionInfo.BuildMode == "debug"){
					UIOverlay.Instance.ShowCommonTips("正在IP轮询：" + IpOrUrl +":"+Port, true);
					Diagnostic.Log("********************connect by poll IpPort ={0} {1}********************",IpOrUrl,Port);
				}
			}
		}

		public void Update()
		{
            long curTick =System.DateTime.Now.Ticks;
			// Consumes the flag set by RequestConnect. The decoder is recreated and its
			// LastMsgTime seeded before connecting, so onReceive has a decoder and the silence
			// check measures from this attempt.
			if (requestOpenConnect && _Connect != null && netFSM != null && netFSM.Loaded)
			{
				requestOpenConnect = false;
				ConnectState = EConnectState.ENotConnected;
				decoder = CreateDecoder();
				if(decoder == null)
				{
					UnityEngine.Debug.LogError("[Error]CreateDecoder is NULL");
					return;
				}
				decoder.LastMsgTime = DateTime.Now.Ticks;
				StartSpeedTest();
				//设置连接的IP和端口
				string IpOrUrl;		            
				int Port;
				InitConnectIpPort(out IpOrUrl,out Port);
				_Connect.ConnectServer(IpOrUrl, Port,m_TimeOutTimes,this);
				lastTime_CheckNetWorkReachable = curTick;
			}
			
			if (!Error && _Connect != null && _Connect.IsConnected()) 
			{
				UnlockMsgProcessWhenTimeOut();
				
				//将解析好的消息从网络层移到消息处理队列
				if(decoder != null)
					decoder.FetchAllMsgQueue(_msgQueue);
				HandleMessageQueue(_msgQueue);
				
				// A recent speed-test end counts as activity and pushes back the reachability
				// check.
				if(lastTime_CheckNetWorkReachable < EndTestTime)
					lastTime_CheckNetWorkReachable = EndTestTime;
				// DateTime ticks are 100 ns, so 60000000 ticks means 6 s between reachability
				// checks.
				if(curTick - lastTime_CheckNetWorkReachable > 60000000)
				{
					lastTime_CheckNetWorkReachable = curTick;
					if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
					{
						onError(_Connect,"没有连接网络。",_Connect.SocketID);
						Close();
					}
				}
				// 150000000 ticks is 15 s; onError sets Error, which stops these checks until
				// RequestConnect clears it.
				if(decoder !=null && curTick - decoder.LastMsgTime > 150000000) //15S服务器无响应置断线 
				{
					onError(_Connect,"网络异常，消息超时，请重试。",_Connect.SocketID);
					Close();
				}
			}
			
			// If no reply ended the test, the elapsed time is reported anyway after 2000 ms; ticks
			// divided by 10000 give milliseconds, so 25000000 ticks becomes 2500.
			if(requestSpeedTest)
			{
				int SpeedTime = (int)((curTick - StartTestTime) / 10000);
				if(SpeedTime > 2000)
				{
					SetNetSpeed(SpeedTime);
					requestSpeedTest = false;
				}
			}
		}
		
		public virtual Decoder CreateDecoder()
		{
			return new Decoder();
		}
		
		public void OnApplicationQuit()
		{
			if(_Connect != null)
				_Connect.Close();
			ConnectState = EConnectState.Exit;
		}
		
		#endregion
		public void NotifyState( int state )
		{
			// The state value is captured and the work is added to SystemManager's
			// TaskInMainThread, so the state machine and notifier are updated when that queue
			// runs, not inside the setter.
			Action func = () => {
				if(netFSM != null)
				{
					netFSM.CrossFadeTriggerState(state);
				}
				// 网络状态通知
				if (netStateNotifyer != null)
				{
					netStateNotifyer.NotifyState((EConnectState)(state), this);
				}		
			};
			SystemManager.getInstance().TaskInMainThread += func;
		}

		//Start Connecting Server
		public void RequestConnect()
		{
			if (_Connect != null) {
				_Connect.Close ();
			}
			if (decoder != null) {
				decoder.Clear();
			}
			Init ();
			Error = false;
			requestOpenConnect = true;
		}

		//发送数据
		public void SendData(byte[] data)
		{
			if (_Connect.Sender_Thread != null && data != null) {
				_Connect.Sender_Thread.send (data);
			}
		}
		
		/// <summary>
		/// While locked, only unlocked IDs are processed. Update unlocks after timeOut seconds of
		/// real time, and a timeOut of 0 or less never expires on its own.
		/// </summary>
		public void LockMsgProcess(float timeOut = 2)
		{
			MsgLockStartTime = UnityEngine.Time.realtimeSinceStartup;
			LockTimeOut = timeOut;
			EnableMsgProcess = false;
		}
		
		public void UnlockMsgProcess()
		{
			EnableMsgProcess = true;
			MsgLockStartTime = 0;
			LockTimeOut = 0;
		}
		
		void UnlockMsgProcessWhenTimeOut()
		{
			if(!EnableMsgProcess && LockTimeOut>0 && UnityEngine.Time.realtimeSinceStartup - MsgLockStartTime > LockTimeOut)
				UnlockMsgProcess();
		}
		
		public void StartSpeedTest()
		{
			StartTestTime = System.DateTime.Now.Ticks;
			requestSpeedTest = true;
		}
		
		/// <summary>
		/// Only the first end after a start reports a value, because requestSpeedTest is cleared;
		/// EndTestTime is updated on every call.
		/// </summary>
		public void EndSpeedTest()
		{
			EndTestTime = System.DateTime.Now.Ticks;
			if(requestSpeedTest)
			{
				requestSpeedTest = false;
				int SpeedTime = (int)((EndTestTime - StartTestTime) / 10000);
				SetNetSpeed(SpeedTime);
			}
		}
		
		public void SetNetSpeed(int SpeedTime)
		{
			// The callback fires only when the measured time differs from the last one.
			if(SpeedMsgTime != SpeedTime)
			{
				SpeedMsgTime = SpeedTime;
				if(SpeedMsgCallBack != null)
					SpeedMsgCallBack(SpeedMsgTime);
			}
		}


		//Network state changed notify
		#region ISocketStateListener implementation
		public void onCreate (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.EToConnect;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onConnecting (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.EConnecting;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onConnected (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.EConnected;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onClose (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.ENotConnected;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		/// <summary>
		/// Also ends any running speed test, so the elapsed time up to the error is reported.
		/// </summary>
		public void onError (object obj, string des, int socketID)
		{
			Error = true;
			ConnectState = EConnectState.ERROR;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
			EndSpeedTest();
		}

		public void onReady (object obj, string des, int socketID)
		{
			if(_connectReadyRaise != null)
				_connectReadyRaise(this, new TKEventArgs());
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
			EndSpeedTest();
		}

		public void onStartSenderThread (object obj, string des, int socketID)
		{
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onStartReceiveThread (object obj, string des, int socketID)
		{
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onCloseSenderThread (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.ENotConnected;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		public void onCloseReceiveThread (object obj, string des, int socketID)
		{
			ConnectState = EConnectState.ENotConnected;
			Diagnostic.Log("Net " + des + " SocketID:" + socketID);
		}

		/// <summary>
		/// Each send restarts the speed test, so the next receive measures the time since the
		/// latest send.
		/// </summary>
		public void onSend (byte[] buffer, int offset, int size, int socketID)
		{
			NetworkSendFlowCount += size;
			LastSendFlowCount = size;
			StartSpeedTest();
		}


		public void onReceive (byte[] buffer, int offset, int size, int socketID)
		{
			NetworkReceiveFlowCount += size;
			LastReceiveFlowCount = size;
			// Bytes from a socket other than the current one count toward the flow totals but are
			// not decoded.
			if (decoder != null && _Connect != null && socketID == _Connect.SocketID) {
				decoder.DecoderFromByteArray (buffer, offset, size);
				SaveCacheIpPort ();
			}
			EndSpeedTest();
		}
		/// <summary>
		/// Empty here; subclasses override it to handle each message taken from the queue.
		/// </summary>
		public virtual void ExcuteMsg(object pack)
		{
				
		}
		/// <summary>
		/// Runs once per connect attempt, because clearing ConnectTimeFirst makes later receives
		/// skip it. The endpoint is saved from the main-thread queue only if the state is
		/// EConnected when that task runs.
		/// </summary>
		public void SaveCacheIpPort(){
			if(ConnectTimeFirst !=0 ){
				ConnectTimeFirst = 0;
				ConnectTimeEach = 0;
				SystemManager.getInstance().TaskInMainThread += delegate() {
					try {
						if(ConnectState == EConnectState.EConnected){
							IpPort connSuccessIpPort = new IpPort();
							connSuccessIpPort.ip = IpPollManager.Instance.GetConnSuccessIp();
							connSuccessIpPort.port = IpPollManager.Instance.GetConnSuccessPort();
							IpPollManager.Instance.SaveIpPortToCache(connSuccessIpPort);
							IpPollManager.Instance.SetIpPortConnectSuccess(connSuccessIpPort.ip, connSuccessIpPort.port);
						}
					}catch(System.Exception ex) {
						Diagnostic.Log("NetConnectedCallBack  SaveCacheIpPort error!"+ex);
					}
				};
			}
		}
		#endregion
	}
}
