/*
 * Runs a race session: either online, over one TCP socket to a server that Verify lists, or
 * offline against bots. SetupServer connects to the primary server and falls back to the
 * secondary; BeginRecieve then queues reads and sends Register. Received bytes are split into
 * newline-ended lines, decrypted and routed by their first byte. Command 2 triggers a start-game
 * request, command 3 starts the race or retries, and command 1 goes to TankManager. Unity work
 * from the receive callback goes through UnityThreadHelper.Dispatcher, and EndGame tears
 * everything down.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class TCPConnect : SingletonMonoBehaviour<TCPConnect> {
		public const string IP = "203.0.113.10";
		public const int PORT = 8090;
		[SerializeField]private long _accountID;
		[SerializeField]private long _roomID;
		[SerializeField]private byte _playerID;
		[SerializeField]private int _trassaNum;
		private float lastTimeOfBadNews;
		private int _badPacks;
		private Socket _clientSocket;
		private int _startPos;
		private bool _concatBufferUsed;
		private bool _skipLine;
		private float _byteSendTime;
		private TankManager _tankManager;
		private IEnumerator _noWiFiOff;
		private bool _badVerify;
		private IEnumerator _verifying;
		[SerializeField]private string _deviceID = "SomethingNameOfDevice";
		[SerializeField]private int _badPackMax = 100;
		/// <summary>
		/// Both buffers have the same size. A partial line longer than _concatBuffer is dropped.
		/// </summary>
		private byte[] _recieveBuffer = new byte[8142];
		private byte[] _concatBuffer = new byte[8142];
		/// <summary>
		/// A command-3 reply handled more than this many seconds after the last start-game request
		/// shows the ping window.
		/// </summary>
		private float _byteSendMaxTime = 0.05f;

		/// <summary>
		/// A call made more than five seconds after the last window start opens a new window. That
		/// resets the count to 1 and restarts NoWiFiOff, which hides the no-WiFi indicator five
		/// seconds later. The method returns true once the count passes _badPackMax, which with the
		/// default 100 means the 101st call in one window.
		/// </summary>
		public bool AddSomeBadNews(float time){
				if (Time.time - lastTimeOfBadNews > 5f) {
						lastTimeOfBadNews = Time.time;
						_badPacks = 1;
						if (_noWiFiOff != null) {
								StopCoroutine (_noWiFiOff);
								_noWiFiOff = null;
						}
						_noWiFiOff = NoWiFiOff ();
						StartCoroutine (_noWiFiOff);
				} else {
						_badPacks++;
				}
				return _badPackMax < _badPacks;
		}

		private IEnumerator NoWiFiOff(){
				yield return new WaitForSeconds (5f);
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActiveNoWiFi (false);
				_noWiFiOff = null;
		}

		/// <summary>
		/// Does not start when SetEnergy fails. Otherwise it restarts the verification loop, shows
		/// the waiting screen and closes any earlier socket before opening a new one. Connect
		/// blocks the calling thread until it succeeds or fails.
		/// </summary>
		public void SetupServer(){
				if (!SingletonMonoBehaviour<EnergyManager>.Instance.SetEnergy ()) {
						SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu (8);
						return;
				}
				if (_verifying != null) {
						StopCoroutine (_verifying);
						_verifying = null;
				}
				_verifying = Verifying ();
				StartCoroutine (_verifying);
				SetStartRaceMenu ();
				if (_clientSocket != null) {
						_clientSocket.Close ();
				}
				try {
						JsonCollection server = SingletonMonoBehaviour<Verify>.Instance.PrimaryMultiplayerServer;
						_clientSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
						_clientSocket.Connect (new IPEndPoint (IPAddress.Parse (server.IPAdress), server.Port));
				} catch (SocketException e) {
						Debug.Log (e.Message);
						_clientSocket.Close ();
						TryConnectToSecodaryServer ();
						return;
				}
				BeginRecieve ();
		}

		private void TryConnectToSecodaryServer(){
				JsonCollection server = SingletonMonoBehaviour<Verify>.Instance.SecondaryMultiplayerServer;
				try {
						_clientSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
						_clientSocket.Connect (new IPEndPoint (IPAddress.Parse (server.IPAdress), server.Port));
				} catch (SocketException e) {
						Debug.Log (e.Message);
						// Neither server answers: back to the main menu, as a failed verification
						// does.
						EndGame ();
						SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu (0);
						return;
				}
				BeginRecieve ();
		}

		/// <summary>
		/// Does nothing unless the socket is connected. TankManager is cached here for the
		/// callback's command handling, and Register is the first message sent.
		/// </summary>
		private void BeginRecieve(){
				if (_clientSocket == null) { return; }
				if (_clientSocket.Connected) {
						_tankManager = SingletonMonoBehaviour<TankManager>.Instance;
						_clientSocket.BeginReceive (_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback (ReceiveCallback), null);
						UnityThreadHelper.Dispatcher.Dispatch (() => {
								Debug.Log ("ThreadHelperStart");
						});
						Register ();
				}
		}

		/// <summary>
		/// May run off Unity's main thread. Lines end at byte 10 and may span reads; the unfinished
		/// start of a line is kept in _concatBuffer, with _startPos marking how far it is filled.
		/// Example: a read of "AB" is stored with _startPos 2. A following read of "C", newline,
		/// "DE" completes "ABC" and dispatches it, then stores "DE" with _startPos 2.
		/// </summary>
		private void ReceiveCallback(IAsyncResult AR){
				int received;
				// A receive still pending when EndGame or a new SetupServer shuts or closes the
				// socket ends here.
				try {
						received = _clientSocket.EndReceive (AR);
				} catch (Exception) {
						return;
				}
				// Zero bytes means the peer closed the connection. Returning without a new
				// BeginReceive stops reading.
				if (received == 0) {
						return;
				}
				byte[] data = new byte[received];
				Buffer.BlockCopy (_recieveBuffer, 0, data, 0, received);
				int lineStart = 0;
				for (int i = 0; i < received; i++) {
						if (data [i] != 10) { continue; }
						int lineLength = i - lineStart;
						if (_skipLine) {
								_skipLine = false;
						} else if (_concatBufferUsed) {
								int fullLength = _startPos + lineLength;
								// A joined line that would not fit is dropped, but the state is
								// still reset so the next line starts clean.
								if (fullLength <= _concatBuffer.Length) {
										Buffer.BlockCopy (data, lineStart, _concatBuffer, _startPos, lineLength);
										byte[] command = new byte[fullLength];
										Buffer.BlockCopy (_concatBuffer, 0, command, 0, fullLength);
										command = Encrypt.DecryptCommand (command);
										if (command != null && command.Length > 0) {
												GetBytes (command [0], command);
										}
								}
								_concatBufferUsed = false;
								_startPos = 0;
						} else {
								byte[] command = new byte[lineLength];
								Buffer.BlockCopy (data, lineStart, command, 0, lineLength);
								command = Encrypt.DecryptCommand (command);
								if (command != null && command.Length > 0) {
										GetBytes (command [0], command);
								}
						}
						lineStart = i + 1;
				}
				// No line end in this read. While skipping, the whole read is discarded. Otherwise
				// it is appended to the pending partial line; on overflow the partial line is
				// dropped and everything up to the next line end is skipped.
				if (lineStart == 0) {
						if (!_skipLine) {
								if (!_concatBufferUsed) {
										_startPos = 0;
								}
								if (_startPos + received <= _concatBuffer.Length) {
										Buffer.BlockCopy (data, 0, _concatBuffer, _startPos, received);
										_concatBufferUsed = true;
										_startPos += received;
								} else {
										_concatBufferUsed = false;
										_startPos = 0;
										_skipLine = true;
								}
						}
				} else if (lineStart < received) {
						// The tail after the last line end starts a new partial line at index 0.
						// Adding it to _startPos relies on _startPos being 0 whenever no partial
						// line is pending, which the resets above keep.
						Buffer.BlockCopy (data, lineStart, _concatBuffer, 0, received - lineStart);
						_concatBufferUsed = true;
						_startPos += received - lineStart;
				} else {
						_concatBufferUsed = false;
				}
				// The next receive is queued only after parsing, so the shared receive buffer is
				// not overwritten mid-parse; EndGame may have closed the socket meanwhile.
				try {
						_clientSocket.BeginReceive (_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback (ReceiveCallback), null);
				} catch (Exception) {
				}
		}

		/// <summary>
		/// Routes a command by its first byte, which is kept in the array passed on. Byte 1 is game
		/// data for TankManager, handled on the main thread; byte 2 carries the account ID; byte 3
		/// starts the race.
		/// </summary>
		private void GetBytes(byte inputCommand, byte[] cmdData){
				switch (inputCommand) {
				case 1:
						UnityThreadHelper.Dispatcher.Dispatch (() => {
								_tankManager.GetBytes (cmdData);
						});
						break;
				case 2:
						GetAccountID (cmdData);
						break;
				case 3:
						GetStartRace (cmdData);
						UnityThreadHelper.Dispatcher.Dispatch (() => {
								SingletonMonoBehaviour<HUDDecorator>.Instance.SetActivePingWindow (Time.time - _byteSendTime > _byteSendMaxTime);
						});
						break;
				default:
						print ("Something wrong :(");
						break;
				}
		}

		/// <summary>
		/// Answers the account-ID command with a start-game request carrying that ID and the device
		/// ID.
		/// </summary>
		private void GetAccountID(byte[] cmdData){
				_accountID = ConversionRules.BytesToLong (ConversionRules.GetAccountID (cmdData));
				Debug.Log ("Your accountID = " + _accountID);
				Encoding encoding = Encoding.UTF8;
				SendStartGame (ConversionRules.LongToBytes (_accountID), encoding.GetBytes (_deviceID));
		}

		private void GetStartRace(byte[] cmdData){
				_roomID = ConversionRules.BytesToLong (ConversionRules.GetRoomID (cmdData));
				_playerID = ConversionRules.GetPlayerID (cmdData);
				// The generator is seeded with the server's number, so clients given the same seed
				// pick the same track. Next(1, 4) yields 1, 2 or 3.
				System.Random trackRandom = new System.Random (ConversionRules.GetTrassaNum (cmdData));
				_trassaNum = trackRandom.Next (1, 4);
				// A zero room or player ID means no race is assigned yet. The start-game request
				// is then resent 0.1 s later, repeating until the server supplies both.
				if (_roomID == 0L || _playerID == 0) {
						UnityThreadHelper.Dispatcher.Dispatch (() => {
								Encoding encoding = Encoding.UTF8;
								StartCoroutine (SendAfter (ConversionRules.LongToBytes (_accountID), encoding.GetBytes (_deviceID), 0.1f));
						});
				} else {
						Debug.Log ("Your roomID = " + _roomID);
						Debug.Log ("Your playerID = " + _playerID);
						Debug.Log ("Your trassaNum = " + _trassaNum);
						byte tankType = _tankManager.GetPlayerTank ();
						UnityThreadHelper.Dispatcher.Dispatch (() => {
								StartCoroutine (StartRaceOnlineEnum (_trassaNum, tankType));
						});
				}
		}

		/// <summary>
		/// The track is loaded first, and the player ID is set on TankManager before CreateTank
		/// uses it.
		/// </summary>
		private IEnumerator StartRaceOnlineEnum(int trackValue, byte tankType){
				SingletonMonoBehaviour<HUDDecorator>.Instance.IsTraining = false;
				SingletonMonoBehaviour<TrackLoader>.Instance.SetTrackNum (trackValue);
				yield return SingletonMonoBehaviour<TrackLoader>.Instance.ChangeTrackEnum ();
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActivePause (false);
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActiveNoWiFi (false);
				_tankManager.SetPlayerID (_playerID);
				StatsManager stats = SingletonMonoBehaviour<StatsManager>.Instance;
				_tankManager.CreateTank (_playerID, tankType, OnlineType.Player, stats.GetValueSum (tankType, StatType.Speed), stats.GetValueSum (tankType, StatType.Control), stats.GetValueSum (tankType, StatType.Health), stats.GetValueSum (tankType, StatType.Axeleration), stats.GetValueSum (tankType, StatType.Control));
		}

		public void SetVerify(bool state){
				_badVerify = state;
		}

		/// <summary>
		/// Calls StartVerify every 15 s until SetVerify(true) ends the loop, which happens within
		/// one interval. _verifying is cleared first so that EndGame does not stop the coroutine
		/// that is running it.
		/// </summary>
		private IEnumerator Verifying(){
				while (!_badVerify) {
						yield return new WaitForSeconds (15f);
						SingletonMonoBehaviour<Verify>.Instance.StartVerify ();
				}
				_verifying = null;
				EndGame ();
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu (0);
		}

		/// <summary>
		/// Starts a race with no server. Energy is checked as it is online, and screen sleep stays
		/// off until EndGame restores it.
		/// </summary>
		public void StartRaceOffline(){
				if (!SingletonMonoBehaviour<EnergyManager>.Instance.SetEnergy ()) {
						SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu (8);
						return;
				}
				SetStartRaceMenu ();
				SingletonMonoBehaviour<HUDDecorator>.Instance.IsTraining = true;
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				StartCoroutine (StartRaceOfflineEnum ());
		}

		private IEnumerator StartRaceOfflineEnum(){
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActivePause (true);
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActiveNoWiFi (false);
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				yield return SingletonMonoBehaviour<TrackLoader>.Instance.ChangeTrackEnum ();
				// Fetched here because the offline path never runs BeginRecieve.
				_tankManager = SingletonMonoBehaviour<TankManager>.Instance;
				byte tankType = _tankManager.GetPlayerTank ();
				StatsManager stats = SingletonMonoBehaviour<StatsManager>.Instance;
				// Uses fixed IDs 11 to 14: one player tank and three bots, all with the player's
				// tank type and stat sums.
				_tankManager.CreateTank (11, tankType, OnlineType.Player, stats.GetValueSum (tankType, StatType.Speed), stats.GetValueSum (tankType, StatType.Control), stats.GetValueSum (tankType, StatType.Health), stats.GetValueSum (tankType, StatType.Axeleration), stats.GetValueSum (tankType, StatType.Control));
				_tankManager.CreateTank (12, tankType, OnlineType.Bot, stats.GetValueSum (tankType, StatType.Speed), stats.GetValueSum (tankType, StatType.Control), stats.GetValueSum (tankType, StatType.Health), stats.GetValueSum (tankType, StatType.Axeleration), stats.GetValueSum (tankType, StatType.Control));
				_tankManager.CreateTank (13, tankType, OnlineType.Bot, stats.GetValueSum (tankType, StatType.Speed), stats.GetValueSum (tankType, StatType.Control), stats.GetValueSum (tankType, StatType.Health), stats.GetValueSum (tankType, StatType.Axeleration), stats.GetValueSum (tankType, StatType.Control));
				_tankManager.CreateTank (14, tankType, OnlineType.Bot, stats.GetValueSum (tankType, StatType.Speed), stats.GetValueSum (tankType, StatType.Control), stats.GetValueSum (tankType, StatType.Health), stats.GetValueSum (tankType, StatType.Axeleration), stats.GetValueSum (tankType, StatType.Control));
		}

		public void SetStartRaceMenu(){
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu (5);
				SingletonMonoBehaviour<HUDDecorator>.Instance.SetActiveWaitWindow (true);
		}

		/// <summary>
		/// Builds the type-2 message: a name-length byte and the name, an account-length byte and
		/// the account, a two-byte info length and the info. The account string holds four random
		/// numbers from 0 to 99.
		/// </summary>
		public void Register(){
				Encoding encoding = Encoding.UTF8;
				string userName = "UserName";
				byte[] userNameBytes = encoding.GetBytes (userName);
				string userAcc = "UserAcc" + UnityEngine.Random.Range (0, 100) + "_" + UnityEngine.Random.Range (0, 100) + "_" + UnityEngine.Random.Range (0, 100) + "_" + UnityEngine.Random.Range (0, 100);
				byte[] userAccBytes = encoding.GetBytes (userAcc);
				string userInfo = "UserInfo";
				byte[] userInfoBytes = encoding.GetBytes (userInfo);
				byte[] userInfoLength = ConversionRules.ShortToBytes ((short)userInfoBytes.Length);
				int size = 2 + userNameBytes.Length + 1 + userAccBytes.Length + userInfoLength.Length + userInfoBytes.Length;
				MemoryStream stream = new MemoryStream (size);
				stream.WriteByte (2);
				stream.WriteByte ((byte)userNameBytes.Length);
				stream.Write (userNameBytes, 0, userNameBytes.Length);
				stream.WriteByte ((byte)userAccBytes.Length);
				stream.Write (userAccBytes, 0, userAccBytes.Length);
				stream.Write (userInfoLength, 0, userInfoLength.Length);
				stream.Write (userInfoBytes, 0, userInfoBytes.Length);
				// MemoryStream.ToArray still works after Close, and SendData reads the message
				// that way.
				stream.Close ();
				SendData (stream);
		}

		private void SendData(MemoryStream stream){
				SocketAsyncEventArgs args = new SocketAsyncEventArgs ();
				// Only the written bytes are sent, not the stream's whole underlying array.
				byte[] encrypted = Encrypt.EncryptCommand (stream.ToArray ());
				args.SetBuffer (encrypted, 0, encrypted.Length);
				// The args are released when the send completes, or at once when it completed
				// synchronously or never started.
				args.Completed += (sender, completed) => completed.Dispose ();
				if (_clientSocket == null || !_clientSocket.SendAsync (args)) {
						args.Dispose ();
				}
		}

		private IEnumerator SendAfter(byte[] accountID, byte[] deviceID, float timer){
				yield return new WaitForSeconds (timer);
				SendStartGame (accountID, deviceID);
		}

		/// <summary>
		/// Type-3 message: the account ID bytes, one device-ID length byte, then the device ID.
		/// </summary>
		public void SendStartGame(byte[] accountID, byte[] deviceID){
				MemoryStream stream = new MemoryStream (1 + accountID.Length + 1 + deviceID.Length);
				stream.WriteByte (3);
				stream.Write (accountID, 0, accountID.Length);
				stream.WriteByte ((byte)deviceID.Length);
				stream.Write (deviceID, 0, deviceID.Length);
				// Set through the dispatcher because this method also runs on the receive thread,
				// via GetAccountID. The command-3 ping check compares against this time.
				UnityThreadHelper.Dispatcher.Dispatch (() => {
						_byteSendTime = Time.time;
				});
				SendData (stream);
		}

		/// <summary>
		/// Type-1 message: the room ID, the given ID byte, a length-prefixed device ID, a two-byte
		/// payload length and the payload. The initial capacity leaves out the device ID, and the
		/// stream grows to fit it.
		/// </summary>
		public void SendingBytes(byte[] recBytes, byte ID){
				byte[] roomBytes = ConversionRules.LongToBytes (_roomID);
				byte[] lengthBytes = ConversionRules.ShortToBytes ((short)recBytes.Length);
				MemoryStream stream = new MemoryStream (1 + roomBytes.Length + 1 + lengthBytes.Length + recBytes.Length);
				stream.WriteByte (1);
				stream.Write (roomBytes, 0, roomBytes.Length);
				stream.WriteByte (ID);
				Encoding encoding = Encoding.UTF8;
				byte[] deviceBytes = encoding.GetBytes (_deviceID);
				stream.WriteByte ((byte)deviceBytes.Length);
				stream.Write (deviceBytes, 0, deviceBytes.Length);
				stream.Write (lengthBytes, 0, lengthBytes.Length);
				stream.Write (recBytes, 0, recBytes.Length);
				stream.Close ();
				SendData (stream);
		}

		/// <summary>
		/// Restores screen sleep, destroys every object tagged Tank or Bullet, closes the socket
		/// and stops the verification loop. Setting the socket to null makes later SendData calls
		/// send nothing.
		/// </summary>
		public void EndGame(){
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				foreach (GameObject tank in GameObject.FindGameObjectsWithTag ("Tank")) {
						Destroy (tank);
				}
				foreach (GameObject bullet in GameObject.FindGameObjectsWithTag ("Bullet")) {
						Destroy (bullet);
				}
				if (_clientSocket != null) {
						try {
								// Shutdown can throw on a socket that is not connected; the socket
								// is closed either way.
								_clientSocket.Shutdown (SocketShutdown.Both);
						} catch (SocketException e) {
								Debug.Log (e.Message);
						}
						_clientSocket.Close ();
						_clientSocket = null;
				}
				if (_verifying != null) {
						StopCoroutine (_verifying);
						_verifying = null;
				}
		}
}
