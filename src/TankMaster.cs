/*
 * Packs one tank's state into a fixed 84-byte record and unpacks it again. ConvertToBytes writes
 * the fifteen int fields and then the twenty-four byte fields in declaration order.
 * ConvertToTankMaster reads the same layout back from a given offset and takes each int as four
 * bytes. The two methods share nothing but this field order and these offsets, so adding, removing
 * or reordering a field means changing both methods and the 84 in each.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class TankMaster
{
    /// <summary>
    /// The fifteen ints fill bytes 0 to 59 of the record, three per vector, so Position_X sits at 0
    /// and TargetPosition_Z at 56.
    /// </summary>
    public int Position_X;
    public int Position_Y;
    public int Position_Z;

    public int Velocity_X;
    public int Velocity_Y;
    public int Velocity_Z;

    public int Rotation_X;
    public int Rotation_Y;
    public int Rotation_Z;

    public int AngularVelocity_X;
    public int AngularVelocity_Y;
    public int AngularVelocity_Z;

    public int TargetPosition_X;
    public int TargetPosition_Y;
    public int TargetPosition_Z;


    /// <summary>
    /// The byte fields fill bytes 60 to 83 in this order: MoveVector_X at 60, ShootNum_1 at 66,
    /// PowerUpNum_0 to _8 at 67 to 75, and DamageLevel last at 83.
    /// </summary>
    public byte MoveVector_X;
    public byte MoveVector_Y;
    public byte ActionNum_0;
    public byte ActionNum_1;
    public byte ActionNum_2;
    public byte ShootNum_0;
    public byte ShootNum_1;

    public byte PowerUpNum_0;
    public byte PowerUpNum_1;
    public byte PowerUpNum_2;
    public byte PowerUpNum_3;
    public byte PowerUpNum_4;
    public byte PowerUpNum_5;
    public byte PowerUpNum_6;
    public byte PowerUpNum_7;
    public byte PowerUpNum_8;

    public byte TankType;
    public byte SpeedLevel;
    public byte HandlingLevel;
    public byte ArmorLevel;
    public byte AccelerationLevel;
    public byte RotStopForceLevel;
    public byte PowerUpType;
    public byte DamageLevel;


    /// <summary>
    /// Scratch array that ConvertToBytes reuses for each int's encoding; after a call it still
    /// holds the bytes of TargetPosition_Z.
    /// </summary>
    byte[] recBytes;

    public byte[] ConvertToBytes()
    {
        // A capacity of 84 fits fifteen ints of four bytes plus twenty-four single bytes (60 +
        // 24), so if IntToBytes yields four bytes each, the stream never grows.
        MemoryStream bufferMS = new MemoryStream(84);

        recBytes = ConversionRules.IntToBytes(Position_X);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Position_Y);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Position_Z);
        bufferMS.Write(recBytes, 0, recBytes.Length);

        recBytes = ConversionRules.IntToBytes(Velocity_X);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Velocity_Y);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Velocity_Z);
        bufferMS.Write(recBytes, 0, recBytes.Length);

        recBytes = ConversionRules.IntToBytes(Rotation_X);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Rotation_Y);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(Rotation_Z);
        bufferMS.Write(recBytes, 0, recBytes.Length);

        recBytes = ConversionRules.IntToBytes(AngularVelocity_X);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(AngularVelocity_Y);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(AngularVelocity_Z);
        bufferMS.Write(recBytes, 0, recBytes.Length);

        recBytes = ConversionRules.IntToBytes(TargetPosition_X);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(TargetPosition_Y);
        bufferMS.Write(recBytes, 0, recBytes.Length);
        recBytes = ConversionRules.IntToBytes(TargetPosition_Z);
        bufferMS.Write(recBytes, 0, recBytes.Length);

        bufferMS.WriteByte(MoveVector_X);
        bufferMS.WriteByte(MoveVector_Y);
        bufferMS.WriteByte(ActionNum_0);
        bufferMS.WriteByte(ActionNum_1);
        bufferMS.WriteByte(ActionNum_2);
        bufferMS.WriteByte(ShootNum_0);
        bufferMS.WriteByte(ShootNum_1);

        bufferMS.WriteByte(PowerUpNum_0);
        bufferMS.WriteByte(PowerUpNum_1);
        bufferMS.WriteByte(PowerUpNum_2);
        bufferMS.WriteByte(PowerUpNum_3);
        bufferMS.WriteByte(PowerUpNum_4);
        bufferMS.WriteByte(PowerUpNum_5);
        bufferMS.WriteByte(PowerUpNum_6);
        bufferMS.WriteByte(PowerUpNum_7);
        bufferMS.WriteByte(PowerUpNum_8);

        bufferMS.WriteByte(TankType);
        bufferMS.WriteByte(SpeedLevel);
        bufferMS.WriteByte(HandlingLevel);
        bufferMS.WriteByte(ArmorLevel);
        bufferMS.WriteByte(AccelerationLevel);
        bufferMS.WriteByte(RotStopForceLevel);
        bufferMS.WriteByte(PowerUpType);
        bufferMS.WriteByte(DamageLevel);


        bufferMS.Close();
        // GetBuffer returns the stream's whole internal array rather than a copy trimmed to the
        // written length; when the capacity is filled exactly, that array is the 84-byte record.
        return bufferMS.GetBuffer();
    }

    /// <summary>
    /// Overwrites this instance's fields from the 84 bytes that start at offset. Records packed
    /// back to back can be read by stepping the offset: offset 84 reads bytes 84 to 167 and needs
    /// an array of at least 168.
    /// </summary>
    public void ConvertToTankMaster(byte[] arrBytes, Int32 offset)
    {
        try
        {
            // Offsets step by four because each int takes four bytes here; GetIntFromBytes has to
            // decode the same byte order that IntToBytes wrote.
            Position_X = ConversionRules.GetIntFromBytes(arrBytes, offset + 0);
            Position_Y = ConversionRules.GetIntFromBytes(arrBytes, offset + 4);
            Position_Z = ConversionRules.GetIntFromBytes(arrBytes, offset + 8);

            Velocity_X = ConversionRules.GetIntFromBytes(arrBytes, offset + 12);
            Velocity_Y = ConversionRules.GetIntFromBytes(arrBytes, offset + 16);
            Velocity_Z = ConversionRules.GetIntFromBytes(arrBytes, offset + 20);

            Rotation_X = ConversionRules.GetIntFromBytes(arrBytes, offset + 24);
            Rotation_Y = ConversionRules.GetIntFromBytes(arrBytes, offset + 28);
            Rotation_Z = ConversionRules.GetIntFromBytes(arrBytes, offset + 32);

            AngularVelocity_X = ConversionRules.GetIntFromBytes(arrBytes, offset + 36);
            AngularVelocity_Y = ConversionRules.GetIntFromBytes(arrBytes, offset + 40);
            AngularVelocity_Z = ConversionRules.GetIntFromBytes(arrBytes, offset + 44);

            TargetPosition_X = ConversionRules.GetIntFromBytes(arrBytes, offset + 48);
            TargetPosition_Y = ConversionRules.GetIntFromBytes(arrBytes, offset + 52);
            TargetPosition_Z = ConversionRules.GetIntFromBytes(arrBytes, offset + 56);

            MoveVector_X = arrBytes[offset + 60];
            MoveVector_Y = arrBytes[offset + 61];

            ActionNum_0 = arrBytes[offset + 62];
            ActionNum_1 = arrBytes[offset + 63];
            ActionNum_2 = arrBytes[offset + 64];

            ShootNum_0 = arrBytes[offset + 65];
            ShootNum_1 = arrBytes[offset + 66];

            PowerUpNum_0 = arrBytes[offset + 67];
            PowerUpNum_1 = arrBytes[offset + 68];
            PowerUpNum_2 = arrBytes[offset + 69];
            PowerUpNum_3 = arrBytes[offset + 70];
            PowerUpNum_4 = arrBytes[offset + 71];
            PowerUpNum_5 = arrBytes[offset + 72];
            PowerUpNum_6 = arrBytes[offset + 73];
            PowerUpNum_7 = arrBytes[offset + 74];
            PowerUpNum_8 = arrBytes[offset + 75];

            TankType = arrBytes[offset + 76];
            SpeedLevel = arrBytes[offset + 77];
            HandlingLevel = arrBytes[offset + 78];
            ArmorLevel = arrBytes[offset + 79];
            AccelerationLevel = arrBytes[offset + 80];
            RotStopForceLevel = arrBytes[offset + 81];
            PowerUpType = arrBytes[offset + 82];
            DamageLevel = arrBytes[offset + 83];

        }
        catch (Exception e)
        {
            // Any failure lands here, such as reading past the end of a short array. Fields read
            // before the failing one keep their new values and the rest keep their old ones, so
            // the object can hold parts of two records. The HUD then receives the result of
            // AddSomeBadNews for the current time.
            Debug.Log("Some problem with convertToMaster: " + e.Message);
            SingletonMonoBehaviour<HUDDecorator>.Instance.SetActiveNoWiFi(SingletonMonoBehaviour<TCPConnect>.Instance.AddSomeBadNews(Time.time));
        }

    }

}
