/*
 * Creates racing tanks and tracks them by server ID, building them from incoming network data.
 * GetBytes reads each datagram. For an unknown ID it creates a tank, a random bot or an opponent
 * from bytes in the packet; for a known ID it passes the packet to that ID's TankMaster. Three
 * dictionaries keyed by the same ID hold the tank object, its TankMain and its TankMaster. IDs
 * that share a last decimal digit share one tank.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankManager : SingletonMonoBehaviour<TankManager>
{
    [SerializeField]
    private byte _typeOfPlayerTank;

    private byte _playerID;

    private GameObject _gettedGO;
    [SerializeField]
    private GameObject[] _tankPrefs;
    /// <summary>
    /// The three dictionaries are filled and emptied together, so one key is present in all of them
    /// or in none.
    /// </summary>
    private Dictionary<byte, GameObject> _tanksDict = new Dictionary<byte, GameObject>();
    private Dictionary<byte, TankMain> _scriptsDict = new Dictionary<byte, TankMain>();
    private Dictionary<byte, TankMaster> _tankMastersDict = new Dictionary<byte, TankMaster>();

    private List<AimLookAt> _aimLookAts = new List<AimLookAt>();

    public List<AimLookAt> GetTanks()
    {
        // The same list is reused and cleared on every call, so an earlier result changes too. A
        // shared tank adds its aim once for each ID that maps to it.
        _aimLookAts.Clear();
        foreach (var scriptDict in _scriptsDict)
        {
            _aimLookAts.Add(scriptDict.Value.GetAim());
        }
        return _aimLookAts;
    }

    public void SetPlayerTank(byte newTankType)
    {
        _typeOfPlayerTank = newTankType;
    }

    public byte GetPlayerTank()
    {
        return _typeOfPlayerTank;
    }
    
    public void SetPlayerID(byte playerID)
    {
        _playerID = playerID;
    }

    /// <summary>
    /// Метод создает танк.
    /// </summary>
    /// <param name="tankID">Айди танка на сервере</param>
    /// <param name="tankType">Тип танка</param>
    /// <param name="onlineType">Тип танка в мультиплеере</param>
    /// <param name="handlingLevel">Уровень управляемости</param>
    /// <param name="armorLevel">Уровень брони</param>
    public void CreateTank(byte tankID, byte tankType, OnlineType onlineType, int speedLevel, int handlingLevel, int armorLevel, int accelerationLevel, int rotStopForceLevel)
    {
        // Removing first lets a repeated ID be recreated instead of making Add throw on a
        // duplicate key; its old tank goes unless another ID still shares it.
        GameObject oldTank;
        _tanksDict.TryGetValue(tankID, out oldTank);
        _tanksDict.Remove(tankID);
        _scriptsDict.Remove(tankID);
        _tankMastersDict.Remove(tankID);

        bool hasSharedTank = false;
        byte key = 0;
        foreach (var tank in _tanksDict)
        {
            // For example, with tank 13 present, creating ID 23 reuses tank 13's object instead of
            // spawning a new one.
            if (tankID % 10 == tank.Key % 10)
            {
                hasSharedTank = true;
                key = tank.Key;
                break;
            }
        }
        if (!hasSharedTank)
        {
            if (oldTank != null) Destroy(oldTank);
            _tanksDict.Add(tankID, Instantiate(_tankPrefs[tankType]));
            _scriptsDict.Add(tankID, _tanksDict[tankID].GetComponent<TankMain>());
            _tankMastersDict.Add(tankID, new TankMaster());
            // The damage level comes from StatsManager's sum for this tank type, not from a
            // parameter.
            _scriptsDict[tankID].StartSettings(tankID, tankType, onlineType, speedLevel, handlingLevel, armorLevel, accelerationLevel, rotStopForceLevel,
                StatsManager.Instance.GetValueSum(tankType, StatType.Damage));
            _scriptsDict[tankID].ReturnToCheckPoint(false);
            Debug.Log("Tank with id = " + tankID + " was created");
        }
        else
        {
            // The older key stays in the dictionaries too, so both IDs point to the same object,
            // script and TankMaster; the script then takes the new server ID.
            _tanksDict.Add(tankID, _tanksDict[key]);
            _scriptsDict.Add(tankID, _scriptsDict[key]);
            _tankMastersDict.Add(tankID, _tankMastersDict[key]);
            _scriptsDict[tankID].SetServerID(tankID);
            Debug.Log("Tank with id = " + key + " was changed. New id = " + tankID);
        }
    }

    public void GetBytes(byte[] cmdData)
    {
        // Byte 1 holds the tank ID; 0 means no tank and is ignored, as is every datagram that
        // comes before the track has loaded.
        byte tankID = cmdData[1];
        if (tankID == 0 || FindObjectOfType<TrackManager>() == null)
        {
            return;
        }

        if (!_tanksDict.TryGetValue(tankID, out _gettedGO))
        {
            // An unknown ID in the same tens group as the player becomes a bot of random type 0–2
            // with random stat levels.
            if (tankID / 10 == _playerID / 10)
            {
                byte randomTankType = (byte)Random.Range(0, 3);

                StatsManager statsManager = StatsManager.Instance;
                CreateTank(tankID, 
                    randomTankType, 
                    OnlineType.Bot, 
                    (byte)Random.Range(statsManager.GetMinValue(randomTankType, StatType.Speed), statsManager.GetMaxValue(randomTankType, StatType.Speed)), 
                    (byte)Random.Range(statsManager.GetMinValue(randomTankType, StatType.Control), statsManager.GetMaxValue(randomTankType, StatType.Control)),
                    (byte)Random.Range(statsManager.GetMinValue(randomTankType, StatType.Health), statsManager.GetMaxValue(randomTankType, StatType.Health)),
                    (byte)Random.Range(statsManager.GetMinValue(randomTankType, StatType.Axeleration), statsManager.GetMaxValue(randomTankType, StatType.Axeleration)),
                    (byte)Random.Range(statsManager.GetMinValue(randomTankType, StatType.Control), statsManager.GetMaxValue(randomTankType, StatType.Control)));
            }
            else if (cmdData.Length > 85 && cmdData[80] < _tankPrefs.Length)
            {
                CreateTank(tankID, cmdData[80], OnlineType.Opponent, cmdData[81], cmdData[82], cmdData[83], cmdData[84], cmdData[85]);
            }
        }
        else
        {
            // The tank's state starts at byte 4 of the packet.
            _tankMastersDict[tankID].ConvertToTankMaster(cmdData, 4);
        }
    }

    public TankMaster Receiving(byte tankID)
    {
        // The Dictionary indexer throws for an ID that has not been created.
        return _tankMastersDict[tankID];
    }
}
