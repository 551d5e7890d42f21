using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Xml.Serialization;

namespace PokerStacker2
{
    /// <summary>
    /// The top three scores, sorted highest first at index 0, stored as XML on a storage device.
    /// Nothing is saved or loaded in trial mode.
    /// </summary>
    public class SaveScore
    {

        private StorageDevice device;
        private string gameTitleName;
        public int[] scoreArray;
        public string[] nameArray;

        public SaveScore(string gameName)
        {
            gameTitleName = gameName;

            scoreArray = new int[3];
            nameArray = new string[3];

            // Defaults that stay in place until a load replaces them.
            scoreArray[0] = 40;
            scoreArray[1] = 20;
            scoreArray[2] = 5;

            nameArray[0] = "Player 1";
            nameArray[1] = "Player 2";
            nameArray[2] = "Player 3";
        }

        public void Save(string playerName, int score)
        {
            if (!Guide.IsTrialMode)
            {
                bool newHighScore = false;

                // see if its a high score
                if (score > scoreArray[0])
                {
                    nameArray[2] = nameArray[1];
                    scoreArray[2] = scoreArray[1];
                    nameArray[1] = nameArray[0];
                    scoreArray[1] = scoreArray[0];
                    nameArray[0] = playerName;
                    scoreArray[0] = score;
                    newHighScore = true;
                }
                else if (score > scoreArray[1])
                {
                    nameArray[2] = nameArray[1];
                    scoreArray[2] = scoreArray[1];
                    nameArray[1] = playerName;
                    scoreArray[1] = score;
                    newHighScore = true;
                }

                else if (score > scoreArray[2])
                {
                    nameArray[2] = playerName;
                    scoreArray[2] = score;
                    newHighScore = true;
                }

                // Storage is only written when the table actually changed.
                if (newHighScore)
                {
                    // The device chosen earlier is reused. If the Guide is open, nothing is
                    // written this time, but the new table stays in memory.
                    if (device != null && device.IsConnected)
                    {
                        // We already got a valid storage device, so just perform the save.
                        DoActualSave();
                    }
                    else if (!Guide.IsVisible)
                    {
                        // Otherwise, display the storage selector asynchronously.
                        device = null;
                        // SaveToDevice runs once the selector closes. If no device is chosen,
                        // nothing is written.
                        Guide.BeginShowStorageDeviceSelector(SaveToDevice, null);
                    }
                } //end if
                
            }
        }// end save

        public void Load()
        {
            if (!Guide.IsTrialMode)
            {
                if (device != null && device.IsConnected)
                {
                    // We already got a valid storage device, so just load the saved data.
                    DoActualLoad();
                }
                else if (!Guide.IsVisible)
                {
                    // Otherwise, display the storage selector asynchronously.
                    device = null;
                    Guide.BeginShowStorageDeviceSelector(LoadFromDevice, null);
                }
            }
        }// end load

        private void SaveToDevice(IAsyncResult result)
        {
            // Get the selected storage device, if any.
            device = Guide.EndShowStorageDeviceSelector(result);
            // If we got a device, save the data.
            if (device != null && device.IsConnected)
            {
                DoActualSave();                
            }
        }// end SaveToDevice

        private void DoActualSave()
        {
            // Create the data to save.
            SaveStruct data = new SaveStruct();
            // The arrays are stored by reference, so the struct serializes the current table.
            data.nameArray = nameArray;
            data.scoreArray = scoreArray;

            // Open a storage container.
            StorageContainer container = device.OpenContainer(gameTitleName);
            // Get the path of the save game.
            string filename = Path.Combine(container.Path, "savegame.lst");
            // Create the file, overwriting any existing one.
            FileStream stream = File.Open(filename, FileMode.Create);
            // Convert the object to XML data and put it in the stream.
            XmlSerializer serializer = new XmlSerializer(typeof(SaveStruct));
            // XmlSerializer writes the struct's public fields, scoreArray and nameArray.
            serializer.Serialize(stream, data);
            // Close the file.
            stream.Close();
            // Dispose the container.
            container.Dispose();
        }// end doactualsave

        private void LoadFromDevice(IAsyncResult result)
        {
            // Get the selected storage device, if any.
            device = Guide.EndShowStorageDeviceSelector(result);

            // If we got a device, load the data.
            if (device != null && device.IsConnected)
            {
                DoActualLoad();              
            }
        }// end loadFromDevice

        private void DoActualLoad()
        {
            // Open a storage container.
            StorageContainer container = device.OpenContainer(gameTitleName);
            // Get the path of the save game.
            string filename = Path.Combine(container.Path, "savegame.lst");
            // Check to see whether the save exists.
            if (!File.Exists(filename))
            {
                // If not, dispose the container and do nothing more.
                container.Dispose();
                // With no save file, the default table is kept.
                return;
            }

            // Open the file.
            FileStream stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
            // Read the data from the file.
            XmlSerializer serializer = new XmlSerializer(typeof(SaveStruct));
            SaveStruct data = (SaveStruct)serializer.Deserialize(stream);
            // Close the file.
            stream.Close();
            // Dispose the container.
            container.Dispose();

            // The loaded arrays replace the table outright, so their length comes from the file.
            // Save indexes entries 0 to 2.
            scoreArray = data.scoreArray;
            nameArray = data.nameArray;

        }// end doactualload

        [Serializable]
        public struct SaveStruct
        {
            public int[] scoreArray;
            public string[] nameArray;
        }
    }
}
