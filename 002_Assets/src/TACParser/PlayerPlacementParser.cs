/*
 * Saves and loads a PlayerPlacement in a file named by appending ".dat" to the given name. A
 * relative name resolves against the process's current directory.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;

public static class PlayerPlacementParser
{
    public static void SerializePlayerPlacement(PlayerPlacement playerPlacement)
    {
        // FileMode.Create overwrites an existing file. Only SerializationException is caught, so
        // I/O failures reach the caller.
        using (FileStream fileStream = new FileStream(playerPlacement.FileName + ".dat", FileMode.Create))
        {
            BinaryWriter writer = new BinaryWriter(fileStream);
            try
            {
                playerPlacement.Write(writer);
                writer.Flush();
            }
            catch (SerializationException ex)
            {
                Debug.Log("Failed to serialize. Reason: " + ex.Message);
            }
        }
    }

    public static bool Deserialize(string formationName, out PlayerPlacement playerPlacement)
    {
        // A missing file, a bad count or a read error returns false with a default placement.
        if (!File.Exists(formationName + ".dat"))
        {
            Debug.Log("Failed to deserialize. Reason: file not found: " + formationName + ".dat");
            playerPlacement = new PlayerPlacement();
            return false;
        }
        using (FileStream fileStream = new FileStream(formationName + ".dat", FileMode.Open))
        {
            try
            {
                BinaryReader reader = new BinaryReader(fileStream);
                playerPlacement = PlayerPlacement.Read(reader);
            }
            catch (SerializationException ex)
            {
                Debug.Log("Failed to deserialize. Reason: " + ex.Message);
                playerPlacement = new PlayerPlacement();
                return false;
            }
            catch (IOException ex)
            {
                // A file that ends early raises EndOfStreamException, which is an IOException, and
                // lands here.
                Debug.Log("Failed to deserialize. Reason: " + ex.Message);
                playerPlacement = new PlayerPlacement();
                return false;
            }
        }
        return true;
    }
}
