/*
 * Data classes that Json.NET fills from the verification config: payment timer values plus a
 * two-level dictionary from server group to named endpoint, each with address, port and version.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 414, 219

public class VerifyServers
{
    public PaymentTimers Timers;
	public Dictionary<string, VerifyDictionary> Servers = new Dictionary<string, VerifyDictionary>();
}

public class VerifyDictionary
{
	public Dictionary<string, JsonCollection> JsonDict = new Dictionary<string, JsonCollection>();
}

public class JsonCollection
{
	public string IPAdress;
	public int Port;
	public string Version;
}

public class PaymentTimers
{
    public float VerifyPaymentTime;
    public float VerifyDelayPaymentTime;
    public float FirstMinuteVerifyTime;
}
