/*
 * Sends purchase and payment-check messages to a remote billing server over TLS with a client
 * certificate, and credits the wallet when the server confirms a payment. InAppListener calls
 * WritePurchaseData, which encrypts and queues a message and opens a socket if the queue was
 * empty. OnEndConnect then runs CreateSSL, which loads the certificate and authenticates;
 * SendPaymentRequest then writes the queue's head, reads one reply and the socket is closed, so
 * each connection carries at most one message. Replies store payment ids that Update polls on
 * timers, swap between primary and secondary servers when a connect stalls, and retry the queue,
 * which is kept in PlayerPrefs across pause and disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

using SA.Common.Pattern;

using PG.Services.InApp;
using AssemblyCSharp;

using UnityEngine;
using Newtonsoft.Json;

public class BillingManager : SingletonMonoBehaviour<BillingManager>
{
    /// <summary>
    /// Only COINS_KEY and STOCK_KEY are read here, in ProcessPurchasedProduct, as substrings of a
    /// product id.
    /// </summary>
    public const string COINS_KEY = "coins";
    public const string STOCK_KEY = "stock";
    public const string NO_ADS_KEY = "disable_ads";

    /// <summary>
    /// A new socket is made by each Connect and closed after one exchange in CreateSSL, or when
    /// UpdateSocketConnection fails over.
    /// </summary>
    private Socket _billingSocket;
    private SslStream _sslStream;
    /// <summary>
    /// Path and password open the client certificate file in CreateSSL; the path is set once in
    /// OnAwake.
    /// </summary>
    private string _certPath;
    private string _certFileName = "cert.pfx";
    private string _certPassword = "<cert-password>";

    /// <summary>
    /// These four fields hold only the arguments of the latest WritePurchaseData call, and
    /// SendPaymentRequest reads them when a reply arrives.
    /// </summary>
    private UM_PurchaseResult _purchaseResult;

    private bool _isProductPurchased;

    private bool _isProductSubscripted;


    /// <summary>
    /// Counts down to the next resend of every id in _delayedPaymentIdList.
    /// </summary>
    private float _verifyTimer;
    /// <summary>
    /// Bound to WalletBiling.AddGold in OnAwake; ProcessPurchasedProduct calls it to credit coins.
    /// </summary>
    private Action<int> _walletHandler;

    private const byte APPLICATION_NUMBER = 1;

    /// <summary>
    /// Init reads this and skips connecting the store client when it is already connected.
    /// </summary>
    public static bool IsConected
    {
        get
        {
            return UM_InAppPurchaseManager.Client.IsConnected;
        }
    }

    /// <summary>
    /// Stored delayed payment Id.
    /// </summary>
    private List<long> _paymentIdList = new List<long>();

    /// <summary>
    /// Stored delayed verify payment id.
    /// </summary>
    private List<long> _delayedPaymentIdList = new List<long>();

    /// <summary>
    /// Stored is product consameble.
    /// </summary>
    private bool _isProductConsumable = true;

    /// <summary>
    /// Stored current billing socket status.
    /// </summary>
    private bool _isPrimaryBillingServer = true;

    /// <summary>
    /// Delay verify payment time.
    /// </summary>
    private float _verifyDelayPaymentTime;

    /// <summary>
    /// Verify payment time.
    /// </summary>
    private float _verifyPaymentTime;

    /// <summary>
    /// First minute verify time.
    /// </summary>
    private float _firstMinuteVerifyTime;

    /// <summary>
    /// Provide verify payment process.
    /// </summary>
    private bool _verifyPaymentsFlag;

    /// <summary>
    /// Set true on resume and false on pause by OnApplicationPause.
    /// </summary>
    private bool _showErrorDialog;
    /// <summary>
    /// Seconds after BeginConnect before a socket that still isn't connected is closed and the
    /// other server is tried.
    /// </summary>
    private const float CHECK_SOCKET_TIME = 1;
    /// <summary>
    /// Interval in seconds between checks for queued messages that are waiting to be sent.
    /// </summary>
    private const float CHECK_MESSAGE_QUEUE_TIME = 0.5f;

    // Timers
    private float _firstMinuteTimer;
    /// <summary>
    /// Counts down to the next VerifyProducts call while _verifyPaymentsFlag is set.
    /// </summary>
    private float _paymentTimer;
    private float _checkSocketTimer;
    /// <summary>
    /// True from Connect until OnEndConnect runs, which is the window in which failover can fire.
    /// </summary>
    private bool _needCheckSocket;

    /// <summary>
    /// Set from the loaded JSON; while it is null or empty, UpdateMessageQueue does not reconnect.
    /// </summary>
    private string _billingIp;
    private int _billingPort;

    /// <summary>
    /// Set around each stream write and read, which keeps UpdateMessageQueue from opening a second
    /// connection and makes SendPaymentRequest return early.
    /// </summary>
    private bool _sslStreamLocked;

    private float _checkMessageQueueTimer;
    /// <summary>
    /// Holds encrypted messages in send order; 10 is only the starting capacity, and
    /// DeserializeMessageQueue replaces the queue object.
    /// </summary>
    private Queue<byte[]> _messageDataQueue = new Queue<byte[]>(10);
    /// <summary>
    /// Maps a server payment id to the store result it came from, so a completed status can credit
    /// that purchase.
    /// </summary>
    private Dictionary<long, UM_PurchaseResult> _purchaseResultsDictionary = new Dictionary<long, UM_PurchaseResult>();

    /// <summary>
    /// Updated by the Google Play connection event; queue retries wait until it is true.
    /// </summary>
    private bool _googlePlayConnected;

    /// <summary>
    /// PlayerPrefs key under which the queue is saved as JSON.
    /// </summary>
    private const string MESSAGE_KEY = "BillingMessageQueue";
    /// <summary>
    /// The private-setter resolver is passed only when the saved queue is read back.
    /// </summary>
    private JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new JsonNet.PrivateSettersContractResolvers.PrivateSetterContractResolver()
    };

    /// <summary>
    /// Order matters: _certPath and _walletHandler must be set before any connection or credit, and
    /// priming the queue timer delays the first retry check by half a second.
    /// </summary>
    protected override void OnAwake()
    {
        Init();
        // Only logs the account once the first OAuth token arrives.
        InitGooglePlayToken();
        _certPath = GetCertPath();
        _walletHandler = SingletonMonoBehaviour<WalletBiling>.Instance.AddGold;
        _checkMessageQueueTimer = CHECK_MESSAGE_QUEUE_TIME;
    }

    /// <summary>
    /// Each frame runs the delayed-verify timer, then payment polling, then the failover check,
    /// then the queue retry.
    /// </summary>
    void Update()
    {
        UpdateVerifyPayment();
        UpdatePayment();
        UpdateSocketConnection();
        UpdateMessageQueue();
    }

    /// <summary>
    /// Reloading the saved queue here replaces whatever is in memory with the PlayerPrefs copy.
    /// </summary>
    private void OnEnable()
    {
        Verify.onJsonLoaded += OnSuccessJsonLoaded;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        DeserializeMessageQueue();
    }

    /// <summary>
    /// Saves unsent messages so they survive the object being disabled or the app closing.
    /// </summary>
    private void OnDisable()
    {
        Verify.onJsonLoaded -= OnSuccessJsonLoaded;
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        SerializeMessageQueue();
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        _googlePlayConnected = result.IsSuccess;
    }

    /// <summary>
    /// Pausing saves the queue and resuming reloads it, so messages queued before a pause are
    /// restored after the app comes back.
    /// </summary>
    private void OnApplicationPause(bool state)
    {
        if (state)
        {
            SerializeMessageQueue();
        }
        else
        {
            DeserializeMessageQueue();
        }

        _showErrorDialog = !state;
    }

    /// <summary>
    /// Updates the Payment Timers when Success Json Loaded.
    /// </summary>
    private void OnSuccessJsonLoaded()
    {
        // Until this handler runs, all three intervals stay 0, so any due timer resets to 0 and
        // fires again on the next frame.
        PaymentTimers paymentTimers = Verify.Instance.Timers;
        _verifyDelayPaymentTime = paymentTimers.VerifyDelayPaymentTime;
        _verifyPaymentTime = paymentTimers.VerifyPaymentTime;
        _firstMinuteVerifyTime = paymentTimers.FirstMinuteVerifyTime;

        // Each JSON load points traffic back at the primary server, whichever server failover had
        // chosen.
        JsonCollection primaryBillingServer = Verify.Instance.PrimaryBillingServer;
        _billingIp = primaryBillingServer.IPAdress;
        _billingPort = primaryBillingServer.Port;
        _isPrimaryBillingServer = true;
    }

    /// <summary>
    /// Updates the delayed Verify Payment functionality.
    /// </summary>
    private void UpdateVerifyPayment()
    {
        // Every _verifyDelayPaymentTime seconds, a code 2 check is queued for each pending id;
        // only the call that makes the queue hold one message opens a connection.
        if (_verifyTimer <= 0f)
        {
            foreach (long productId in _delayedPaymentIdList)
            {
                VerifyProduct(productId, false);
            }

            _verifyTimer = _verifyDelayPaymentTime;
        }

        _verifyTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Updates the Verify Payment functionality
    /// </summary>
    private void UpdatePayment()
    {
        // The flag is set by a code 1 reply that carried a payment id, and cleared by a status 2
        // reply.
        if (!_verifyPaymentsFlag)
            return;

        // Within the first-minute window the short interval is used, then the delayed one. For
        // example, with first minute 60, payment 5 and delay 30, checks run every 5 s for about 60
        // s, then every 30 s.
        CheckPaymentTimer(_firstMinuteTimer > 0 ? _verifyPaymentTime : _verifyDelayPaymentTime);
        _paymentTimer -= Time.deltaTime;
        _firstMinuteTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Checks the payment timer.
    /// </summary>
    /// <param name="checkTime">Check time.</param>
    private void CheckPaymentTimer(float checkTime)
    {
        // The interval only reloads when the timer runs out, so a change of interval takes effect
        // after the current countdown ends.
        if (_paymentTimer <= 0f)
        {
            VerifyProducts();
            _paymentTimer = checkTime;
        }
    }

    /// <summary>
    /// Updates the socket connection.
    /// </summary>
    private void UpdateSocketConnection()
    {
        // Skipped once OnEndConnect has run, so a connected socket is never swapped.
        if (!_needCheckSocket)
            return;

        // Connect resets the timer to 1 s, so while neither server answers, the target alternates
        // between primary and secondary about once per second.
        if (_checkSocketTimer <= 0f && _billingSocket != null && !_billingSocket.Connected)
        {
            _billingSocket.Close();
            _isPrimaryBillingServer = !_isPrimaryBillingServer;

            // Server addresses come from Verify's loaded JSON, so OnSuccessJsonLoaded must have
            // run before failover.
            JsonCollection billingServer = _isPrimaryBillingServer ? Verify.Instance.PrimaryBillingServer : Verify.Instance.SecondaryBillingServer;
            _billingIp = billingServer.IPAdress;
            _billingPort = billingServer.Port;

            Connect();
        }

        _checkSocketTimer -= Time.deltaTime;
    }

    private void UpdateMessageQueue()
    {
        // This is the retry path for messages left after a one-message connection or a failed
        // connect. It runs only when no stream call is in progress, Google Play is connected and a
        // server address is known.
        if (_checkMessageQueueTimer <= 0)
        {
            if (!_sslStreamLocked && _messageDataQueue.Count > 0 && _googlePlayConnected && !string.IsNullOrEmpty(_billingIp))
            {
                Connect();
            }
            _checkMessageQueueTimer = CHECK_MESSAGE_QUEUE_TIME;
        }

        _checkMessageQueueTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Connect billing socket.
    /// </summary>
	private void Connect()
    {
        // IPv4 TCP; the previous socket object is replaced without being closed here.
        _billingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        try
        {
            // Returns at once, and OnEndConnect runs when the connect attempt ends.
            _billingSocket.BeginConnect(_billingIp, _billingPort, OnEndConnect, null);
            // Arms the one-second failover check in UpdateSocketConnection.
            _needCheckSocket = true;
            _checkSocketTimer = CHECK_SOCKET_TIME;
        }
        catch (Exception exp)
        {
            // Only logged; the message stays queued, so UpdateMessageQueue will try again.
            Debug.Log("###### Billing connect exeption : ip : " + _billingIp + " port : " + _billingPort + " message : " + exp.Message); 
        }
    }

    /// <summary>
    /// Invoke when socket connection is end.
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnEndConnect(IAsyncResult result)
    {
        // EndConnect throws if the connect failed, which leaves CreateSSL unstarted.
        _needCheckSocket = false;
        _billingSocket.EndConnect(result);
        _billingSocket.NoDelay = true;

        // A coroutine is used because loading the certificate waits across frames.
        StartCoroutine(CreateSSL());
    }

    private IEnumerator CreateSSL()
    {
        // leaveInnerStreamOpen is false, so the SslStream owns the network stream.
        NetworkStream networkStream = new NetworkStream(_billingSocket);

        _sslStream = new SslStream(networkStream, false, CertificateValidationCallback, CertificateSelectionCallback);


        // The certificate is read through WWW from the streaming-assets path, and the loop yields
        // one frame at a time until the read is done.
        var reader = new WWW(_certPath);
        while (!reader.isDone)
        {
            yield return null;
        }

        // The file is read as a password-protected PKCS#12 certificate; the one-item collection is
        // what CertificateSelectionCallback picks from.
        X509Certificate2 cert = new X509Certificate2(reader.bytes, _certPassword);
        X509Certificate2Collection certs = new X509Certificate2Collection();
        certs.Add(cert);

        if (!_sslStream.IsAuthenticated)
        {
            // Blocking handshake using TLS 1.0 with revocation checking, naming the host by its
            // IP; it succeeds only if CertificateValidationCallback sees no policy errors.
            _sslStream.AuthenticateAsClient(_billingIp, certs, SslProtocols.Tls, true);
        }

        // One send and one reply per connection; anything else in the queue waits for the next
        // UpdateMessageQueue retry.
        SendPaymentRequest();
        _billingSocket.Close();
    }


    private void SendPaymentRequest()
    {
        if (_sslStreamLocked)
            return;

        if (_sslStream.IsAuthenticated)
        {
            // Only the head message is removed and sent.
            if (_messageDataQueue != null && _messageDataQueue.Count > 0 )
            {
                byte[] data = _messageDataQueue.Dequeue();

                if (data != null)
                {
                    _sslStreamLocked = true;
                    _sslStream.Write(data);
                    _sslStream.Flush();
                    _sslStreamLocked = false;
                }
            }

            // Blocks until the server sends data, even when nothing was written.
            byte[] responseData = ReadMessage();

            if (responseData != null)
            {
                // Replies after decryption are [code][payment id 8] for code 1 and
                // [code][status][payment id 8] for code 2, with ids big-endian.
                byte commandCode = responseData[0];

                Debug.Log("###### [BillingManager] -> SendPaymentRequest commandCode : " + commandCode);

                if (commandCode == 1)
                {
                    long paymentId = ConversionRules.GetLongFromBytes(responseData, 1);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest paymentId : " + paymentId);

                    // A negative id makes the latest purchase be queued again with the same flags,
                    // so it is sent on a later connection.
                    if (paymentId < 0)
                    {
                        WritePurchaseData(_purchaseResult, _isProductPurchased, _isProductSubscripted, _isProductConsumable);
                    }
                    else
                    {
                        // Dictionary.Add throws if the server returns a payment id that is already
                        // stored.
                        _purchaseResultsDictionary.Add(paymentId, _purchaseResult);
                        _paymentIdList.Add(paymentId);
                        // Starts polling: the first VerifyProducts runs after _verifyPaymentTime,
                        // and the short interval lasts for _firstMinuteVerifyTime.
                        _paymentTimer = _verifyPaymentTime;
                        _verifyPaymentsFlag = true;
                        _firstMinuteTimer = _firstMinuteVerifyTime;
                    }
                }
                else if (commandCode == 2)
                {
                    byte purchaseStatus = responseData[1];

                    long paymentId = ConversionRules.GetLongFromBytes(responseData, 2);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest purchaseStatus : " + purchaseStatus);

                    // Status 0 only logs and leaves the id pending. Status 1 adds a new id to the
                    // delayed list once and checks it at once. Status 2 finishes the payment.
                    switch (purchaseStatus)
                    {
                        case 0:
                            Debug.LogError("Verify error payment id : " + paymentId);
                            break;
                        case 1:
                            if (!_delayedPaymentIdList.Contains(paymentId))
                            {
                                _delayedPaymentIdList.Add(paymentId);
                                // The latest purchase's subscription flag picks command 4 or 2 for
                                // this check.
                                VerifyProduct(paymentId, _isProductSubscripted);
                                _verifyTimer = _verifyDelayPaymentTime;
                            }
                            break;
                        case 2:
                            // The flag covers all pending ids, so polling stops for every id in
                            // _paymentIdList, not just this one.
                            _verifyPaymentsFlag = false;

                            if (_paymentIdList.Contains(paymentId))
                            {
                                _paymentIdList.Remove(paymentId);
                            }

                            if (_delayedPaymentIdList.Contains(paymentId))
                            {
                                _delayedPaymentIdList.Remove(paymentId);
                            }

                            if (_purchaseResultsDictionary.ContainsKey(paymentId))
                            {
                                UM_PurchaseResult purchaseResult = _purchaseResultsDictionary[paymentId];
                                if (purchaseResult != null)
                                {
                                    // Credits only if the latest purchase's _isProductPurchased is
                                    // true; the entry is removed only when its result is non-null.
                                    InAppListener.Instance.ProcessPurchasedProduct(purchaseResult, _isProductPurchased);
                                    _purchaseResultsDictionary.Remove(paymentId);
                                }

                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Invoke when server is answer to client.
    /// </summary>
    /// <returns>The message.</returns>
    private byte[] ReadMessage()
    {
        // Null before the first CreateSSL, and then nothing is read.
        if (_sslStream == null)
            return null;

        _sslStreamLocked = true;

        var buffer = new byte[1024];
        // A single Read of at most 1024 bytes, so a reply split across reads or longer than the
        // buffer is only partly taken.
        var bytesRead = _sslStream.Read(buffer, 0, buffer.Length);
        _sslStreamLocked = false;

        if (bytesRead > 0)
        {
            // The last byte read is dropped before decrypting; for example, 10 bytes read pass 9
            // to DecryptCommand.
            var arrayOutput = new byte[bytesRead - 1];
            Buffer.BlockCopy(buffer, 0, arrayOutput, 0, bytesRead - 1);
            return Encrypt.DecryptCommand(arrayOutput);
        }

        return null;
    }

    /// <summary>
    /// Writes the consume data.
    /// </summary>
    /// <param name="purchaseResult">UM purchase result.</param>
    /// <param name="isProductPurchased">If set to <c>true</c> is product purchased.</param>
    /// <param name="isSubscription">If set to <c>true</c> is subscription.</param>
    /// <param name="isConsumable">If set to <c>true</c> is consumable.</param>
    public void WritePurchaseData(UM_PurchaseResult purchaseResult, bool isProductPurchased, bool isSubscription, bool isConsumable)
    {
        // Builds [1 or 3][email length 1][email][token length 2][token][product length
        // 1][product][1][consumable flag], then encrypts and queues it.
        var purchaseInfo = purchaseResult.Google_PurchaseInfo;
        var email = GooglePlayManager.Instance.currentAccount;

        Debug.Log("###### [BillingManager] -> WritePurchaseData email : " + email);

        var token = purchaseInfo.Token;
        var productId = purchaseResult.product.id;

        var encoding = System.Text.Encoding.UTF8;

        var memoryStreamBufferSize = 1;

        // The prefix is email.Length in UTF-16 chars cast to one byte, but the payload is UTF-8.
        // They match only for ASCII emails under 256 chars.
        var emailLengthBytes = new Byte[] { (Byte)email.Length };
        memoryStreamBufferSize += 1;

        var emailBytes = encoding.GetBytes(email);
        memoryStreamBufferSize += emailBytes.Length;

        // Tokens up to 255 chars get a big-endian two-byte length, for example 180 becomes {0x00,
        // 0xB4}. Longer tokens get BitConverter's four bytes in machine order, while the size
        // estimate still adds 2.
        var tokenLengthBytes = token.Length > byte.MaxValue ? System.BitConverter.GetBytes(token.Length) : new byte[] { 0x0, (Byte)token.Length };
        memoryStreamBufferSize += 2;

        var tokenBytes = encoding.GetBytes(token);
        memoryStreamBufferSize += tokenBytes.Length;

        var productLengthBytes = new Byte[] { (Byte)productId.Length };
        memoryStreamBufferSize += 1;

        var productBytes = encoding.GetBytes(productId);
        memoryStreamBufferSize += productBytes.Length;
        // The two trailing bytes are the constant 0x1 and the consumable flag.
        memoryStreamBufferSize += 2;

        var ms = new MemoryStream(memoryStreamBufferSize);

        // 0x3 marks a subscription purchase and 0x1 any other purchase.
        ms.WriteByte((Byte)(isSubscription ? 0x3 : 0x1));
        ms.Write(emailLengthBytes, 0, emailLengthBytes.Length);
        ms.Write(emailBytes, 0, emailBytes.Length);
        ms.Write(tokenLengthBytes, 0, tokenLengthBytes.Length);
        ms.Write(tokenBytes, 0, tokenBytes.Length);
        ms.Write(productLengthBytes, 0, productLengthBytes.Length);
        ms.Write(productBytes, 0, productBytes.Length);

        ms.WriteByte(0x1);
        ms.WriteByte(isConsumable ? (byte)0x1 : (byte)0x0);

        // GetBuffer can still be read after Close. It returns the whole internal array, which
        // equals the written bytes when the size estimate was exact and the stream did not grow.
        ms.Close();

        var messageData = Encrypt.EncryptCommand(ms.GetBuffer());

        _messageDataQueue.Enqueue(messageData);

        // Saved so SendPaymentRequest can resend or credit this purchase when the reply arrives.
        _purchaseResult = purchaseResult;
        _isProductPurchased = isProductPurchased;
        _isProductSubscripted = isSubscription;
        _isProductConsumable = isConsumable;

        // Connects only when this is the sole queued message; otherwise it waits for the
        // connection in progress or for UpdateMessageQueue.
        if (_messageDataQueue.Count == 1)
        {
            Connect();
        }

        UM_InAppProduct product = purchaseResult.product;

        // Consumable non-subscription items are consumed in the store right after queuing, before
        // the server confirms them.
        if (!isSubscription && product.IsConsumable)
        {
            UM_InAppPurchaseManager.Client.Consume(product.id);
        }
    }

    /// <summary>
    /// Verify all products with purchase.
    /// </summary>
    public void VerifyProducts()
    {
        // Queues one code 2 check per pending id; Connect is called only for the message that
        // makes the queue hold one.
        Debug.Log("###### [BillingManager] -> VerifyProducts payments count : " + _paymentIdList.Count);

        foreach (var paymentId in _paymentIdList)
        {
            VerifyProduct(paymentId, false);
        }
    }

    /// <summary>
    /// Builds the 10-byte message [2, or 4 for subscriptions][payment id 8, big-endian][1], so the
    /// initial capacity fits it exactly.
    /// </summary>
    public void VerifyProduct(long paymentId, bool isSubscription)
    {
        var memoryStreamBufferSize = 1;

        var idBytes = ConversionRules.LongToBytes(paymentId);
        memoryStreamBufferSize += idBytes.Length;

        memoryStreamBufferSize += 1;

        var ms = new MemoryStream(memoryStreamBufferSize);

        ms.WriteByte((Byte)(isSubscription ? 0x4 : 0x2));
        ms.Write(idBytes, 0, idBytes.Length);

        ms.WriteByte(0x1);

        ms.Close();

        var messageData = Encrypt.EncryptCommand(ms.GetBuffer());
        _messageDataQueue.Enqueue(messageData);

        if (_messageDataQueue.Count == 1)
            Connect();
    }

    /// <summary>
    /// Accepts the server certificate only when the chain and name produce no policy errors.
    /// </summary>
    public static bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Returns the first local certificate, which is the one CreateSSL loaded.
    /// </summary>
    private static X509Certificate CertificateSelectionCallback(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
    {
        return localCertificates[0];
    }

    private string GetCertPath()
    {
        // Streaming assets are read at run time, so the certificate must be shipped in that
        // folder.
        return Application.streamingAssetsPath + "/" + _certFileName;
    }

    private void Init()
    {
        // The handler is attached only when a connect is actually started.
        if (IsConected) return;
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.Client.Connect();
    }

    /// <summary>
    /// Inits the google play token.
    /// </summary>
    private void InitGooglePlayToken()
    {
        // ActionOAuthTokenLoaded removes itself, so it runs for the first token only.
        GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
    }

    /// <summary>
    /// Raises the action oa uth token loaded event.
    /// </summary>
    /// <param name="token">Token.</param>
    private void ActionOAuthTokenLoaded(string token)
    {
        Debug.Log("###### Google Play OAuth token loaded, email : " + GooglePlayManager.Instance.currentAccount);
        GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;
    }

    /// <summary>
    /// Runs whether or not the connection succeeded, then detaches so later connections don't
    /// repeat the restore.
    /// </summary>
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        Debug.Log("[BillingManager] " + (result.isSuccess ? "Connected" : "Failed to connect"));
        
        RestorePurchases();
        AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
    }

    /// <summary>
    /// Restore Purchases.
    /// </summary>
    private void RestorePurchases()
    {
        Debug.Log("[BillingManager] -> RestorePurchases");

        // Products the store client already reports as owned are credited again through
        // ProcessPurchasedProduct.
        foreach (var product in UM_InAppPurchaseManager.InAppProducts)
        {
            if (UM_InAppPurchaseManager.Client.IsProductPurchased(product))
            {
                ProcessPurchasedProduct(product);
            }
        }

        UM_InAppPurchaseManager.Client.RestorePurchases();
    }

    public void ProcessPurchasedProduct(UM_InAppProduct product, bool isProductPurchased = false)
    {
        Debug.Log("###### [BillingManager] -> ProcessPurchasedProduct " + product.id);
        // Only coin and stock products are credited, and only when the store or the caller marks
        // them as purchased; the amount comes from InAppHelper.
        if (product.id.Contains(STOCK_KEY) || product.id.Contains(COINS_KEY))
        {
            if (product.IsPurchased || isProductPurchased)
            {
                int value = InAppHelper.GetValue(product);

                Debug.Log("###### [BillingManager] -> ProcessPurchasedProduct value : " + value);
                _walletHandler(value);
            }
        }
    }

    private void SerializeMessageQueue()
    {
        // Newtonsoft writes each byte array as a Base64 string, so the saved JSON is a list of
        // strings in queue order.
        var data = _messageDataQueue.ToList();
        var serialized = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(MESSAGE_KEY, serialized);
    }

    private void DeserializeMessageQueue()
    {
        var serialized = PlayerPrefs.GetString(MESSAGE_KEY);
        if (!string.IsNullOrEmpty(serialized))
        {
            // The saved copy replaces the current queue; the PlayerPrefs entry is not cleared
            // after loading.
            var data = JsonConvert.DeserializeObject<List<byte[]>>(serialized, _jsonSettings);
            _messageDataQueue = new Queue<byte[]>(data.Count);
            foreach (var message in data)
            {
                _messageDataQueue.Enqueue(message);
            }
        }
    }
}
