using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Frame encoding of the game protocol: AES with a fixed key, carried as Base64, so a frame never
/// holds byte 10, which ends it.
/// </summary>
public static class Encrypt
{
    private const byte END_OF_FRAME = 10;
    private static readonly byte[] KEY = Encoding.ASCII.GetBytes("TankRaceFrameKey");
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("TankRaceFrameIV0");

    /// <summary>
    /// Returns the frame followed by byte 10.
    /// </summary>
    public static byte[] EncryptCommand(byte[] data)
    {
        byte[] frame;
        using (Aes aes = Aes.Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor(KEY, IV))
        {
            frame = Encoding.ASCII.GetBytes(Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length)));
        }
        byte[] result = new byte[frame.Length + 1];
        Buffer.BlockCopy(frame, 0, result, 0, frame.Length);
        result[frame.Length] = END_OF_FRAME;
        return result;
    }

    /// <summary>
    /// Takes a frame without its byte 10. Returns null when it is not Base64 or does not decrypt.
    /// </summary>
    public static byte[] DecryptCommand(byte[] frame)
    {
        try
        {
            byte[] cipher = Convert.FromBase64String(Encoding.ASCII.GetString(frame));
            // An empty frame would decrypt to no data at all.
            if (cipher.Length == 0)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(KEY, IV))
            {
                return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
        }
        catch (FormatException)
        {
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
