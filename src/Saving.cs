/*
 * Keeps the player's save as a static list of key/value strings, stored in a file as base64
 * "key=value/" entries next to an MD5 checksum file. Awake sets the paths and creates any missing
 * file, noting a new player, a fresh version or a missing checksum; Start then opens the
 * new-player menu or loads. loadGame parses the entries and compares checksums, and processData
 * marks owned weapons, skins and characters on store items and sets the network name. saveGame
 * rebuilds the ownership strings from the store, then writes the data and its checksum.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.IO;

public class Saving : MonoBehaviour {
    /// <summary>
    /// Set only when Awake had to create the save file, so Start shows the new-player menu instead
    /// of loading.
    /// </summary>
    private bool newPlayer = false;

    public static string savePath;
    public static string checksumPath;
    public static List<SaveValue> values = new List<SaveValue>();
    public static string playerName = string.Empty;
    public static bool hacked = false;
    public static bool justUpdated = false;
    public static bool needsSave = false;
	// Use this for initialization
	void Awake () {
        justUpdated = false;
        values.Clear();
        savePath = Application.persistentDataPath + "/data.bin";
        checksumPath = Application.persistentDataPath + "/load.bin";
        if (!File.Exists(savePath))
        {
            File.Create(savePath).Close();
            print("Save created");
            newPlayer = true;
        }

        if (!File.Exists(checksumPath))
        {
            // A missing checksum file with the "updated" preference already set marks the save as
            // hacked; without that preference it counts as the first run of this version, and the
            // checksum is skipped once.
            if (PlayerPrefs.HasKey("updated"))
            {
                hacked = true;
            }
            else
            {
                hacked = false;
                justUpdated = true;
                PlayerPrefs.SetString("updated", "true");
            }
            File.Create(checksumPath).Close();
        }
    }

    void Start()
    {
        if (newPlayer)
        {
            MenuHandler.instance.openMenu("NewPlayer");
        }
        else
        {
            loadGame();
            // With hacked set the main menu stays closed; loadGame may already have opened the
            // new-player menu.
            if (!hacked)
            {
                MenuHandler.instance.openMenu("Main");
                MenuHandler.instance.refreshInfo();
            }
            transform.GetComponent<MainMenu>().freeCoinCheck();
        }
    }

    public void newGame(InputField name)
    {
        if (name.text.Equals(string.Empty))
        {
            return;
        }
        setValue("name", name.text);
        playerName = name.text;
        setValue("coins", "75");
        setValue("level", "1");
        setValue("xp", "0");
        // Weapon entries take the form "name:skin;skin;" and are separated by commas; processData
        // parses them.
        setValue("weapons", "FN SCAR:Stock;,Glock:Stock;,");
        setValue("characters", "Private,");
        setValue("primary", "FN SCAR");
        setValue("primarySkin", "Stock");
        setValue("secondary", "Glock");
        setValue("secondarySkin", "Stock");
        setValue("character", "Private");
        processData();
        saveGame();
        MenuHandler.instance.refreshInfo();
        MenuHandler.instance.openMenu("Main");
        transform.GetComponent<MainMenu>().freeCoinCheck();
    }

    public static void processData()
    {
        StoreManager.ownedWeapons.Clear();
        string weaponData = getValue("weapons");
        // For example, "FN SCAR:Stock;,Glock:Stock;," splits into "FN SCAR:Stock;", "Glock:Stock;"
        // and a trailing empty entry, which is skipped.
        string[] split = weaponData.Split(",".ToCharArray());
        for (int n = 0; n < split.Length; n++)
        {
            if (split[n].Equals(string.Empty))
            {
                continue;
            }
            string currWeapon = split[n].Split(":".ToCharArray())[0];
            GameObject.Find(currWeapon).GetComponent<StoreItem>().owned = true;
            // Skin names follow the colon, and the trailing semicolon leaves an empty string at
            // the end of the list.
            string[] skins = split[n].Split(":".ToCharArray())[1].Split(";".ToCharArray());
            // Skin items are the StoreItem components on the weapon object's first child, matched
            // by name.
            StoreItem[] items = GameObject.Find(currWeapon).transform.GetChild(0).GetComponents<StoreItem>();
            foreach (StoreItem si in items)
            {
                foreach (string s in skins)
                {
                    if (s.Equals(si.name))
                    {
                        si.owned = true;
                    }
                }
            }
        }

        weaponData = getValue("characters");
        string[] charactersList = weaponData.Split(",".ToCharArray());

        GameObject skinObject = GameObject.Find("Skins");
        StoreItem[] characterItems = skinObject.GetComponents<StoreItem>();
        for (int n = 0; n < charactersList.Length; n++)
        {
            if (charactersList[n].Equals(string.Empty))
            {
                continue;
            }
            foreach (StoreItem si in characterItems)
            {
                if (si.name.Equals(charactersList[n]))
                {
                    si.owned = true;
                }
            }
        }

        if (getValue("name").Equals(string.Empty))
        {
            // Random.Range with ints excludes the maximum, so the suffix runs from 1 to 999998.
            setValue("name", "Player" + Random.Range(1, 999999));
        }
        playerName = getValue("name");
        // The saved name becomes the Photon player name, which Health uses to credit kills and
        // deaths.
        PhotonNetwork.playerName = playerName;
        MenuHandler.instance.refreshInfo();
    }

    public static string generateChecksum()
    {
        string forgedString = string.Empty;
        foreach(SaveValue sv in values)
        {
            // The string follows the order of the values list, so the checksum matches only if
            // loading keeps the same entry order that saving wrote.
            forgedString += sv.key + "=" + sv.value + ",";
        }
        return GenerateMD5(forgedString + "CHECKSUM_SALT");
    }

    /// <summary>
    /// Updates the first entry with this key or appends a new one, so keys stay unique as long as
    /// only these helpers add them.
    /// </summary>
    public static void setValue(string key, string value)
    {
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].key.Equals(key))
            {
                values[i].value = value;
                return;
            }
        }

        values.Add(new SaveValue(key, value));
    }

    public static void incrementValue(string key, int value)
    {
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].key.Equals(key))
            {
                // The stored text is parsed as an int; for example, "75" plus 25 stores "100". A
                // missing key starts at the increment itself.
                values[i].value = string.Empty + (int.Parse(values[i].value) + value);
                return;
            }
        }

        values.Add(new SaveValue(key, string.Empty + value));
    }

    public static void appendValue(string key, string value)
    {
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].key.Equals(key))
            {
                values[i].value += value;
                return;
            }
        }

        values.Add(new SaveValue(key, value));
    }

    public static string getValue(string key)
    {
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].key.Equals(key))
            {
                return values[i].value;
            }
        }
        // A missing key is added with an empty value as a side effect, so hasValue returns true
        // for it afterwards and saveGame writes it.
        setValue(key, string.Empty);
        return string.Empty;
    }

    public static bool hasValue(string key)
    {
        if (!values.Exists(v => v.key.Equals(key)))
        {
            return false;
        }
        return true;
    }

    public static void loadGame()
    {
        values.Clear();
        string str = File.ReadAllText(savePath);
        // For example, decoded text "coins=75/level=1/" gives "coins=75", "level=1" and an empty
        // entry, which is skipped.
        string[] entries = base64Decode(str).Split("/".ToCharArray());
        foreach (string entry in entries)
        {
            if (entry.Equals(string.Empty))
            {
                continue;
            }
            string[] args = entry.Split("=".ToCharArray());
            if (args.Length < 2)
            {
                continue;
            }
            // Any text after a second "=" in an entry is dropped.
            values.Add(new SaveValue(args[0], args[1]));
        }

        if (!justUpdated)
        {
            string check = File.ReadAllText(checksumPath);
            // The stored checksum must equal the MD5 of the loaded entries; on a mismatch
            // processData is skipped, so no ownership or name is applied.
            if (!generateChecksum().Equals(check) && !justUpdated)
            {
                print("HACKER!!");
                hacked = true;
                MenuHandler.instance.openMenu("NewPlayer");
            }
            else
            {
                processData();
            }
        }
        else
        {
            hacked = false;
            processData();
            // After a version change the data is accepted and saved again to produce a checksum:
            // at once on Android, and elsewhere only by setting needsSave.
            if (Application.platform == RuntimePlatform.Android)
            {
                saveGame();
            }
            else
            {
                needsSave = true;
            }
        }
    }

    public static void saveGame()
    {
        string weapons = string.Empty;
        string skins = string.Empty;
        // Every weapon adds a comma, owned or not, and an owned weapon always lists Stock followed
        // by each owned skin on its first child.
        foreach (StoreItem si in StoreManager.storeItems)
        {
            if (si is StoreWeapon)
            {
                if (si.owned)
                {
                    weapons += si.name + ":Stock;";

                    StoreItem[] weaponSkins = GameObject.Find(si.name).transform.GetChild(0).GetComponents<StoreItem>();
                    foreach (StoreItem wSkin in weaponSkins)
                    {
                        if (wSkin.owned)
                        {
                            weapons += wSkin.name + ";";
                        }
                    }
                }
                weapons += ",";
            }
            if (si.type.Equals("Skin"))
            {
                if (si.owned)
                {
                    skins += si.name + ",";
                }
            }
        }
        // These two values are refreshed from the store before writing, so the checksum written
        // afterwards comes from the same list as the data file.
        setValue("weapons", weapons);
        setValue("characters", skins);
        StreamWriter writer = new StreamWriter(savePath);
        string data = string.Empty;
        foreach (SaveValue sv in values)
        {
            if (!sv.key.Equals("weapons") || !sv.key.Equals("characters") || !sv.key.Equals("name"))
            {
                data += sv.key + "=" + sv.value + "/";
            }
        }
        // The whole text is encoded once, since loadGame decodes the file in one piece.
        writer.Write(base64Encode(data));
        writer.Close();
        writer = new StreamWriter(checksumPath);
        writer.Write(generateChecksum());
        writer.Close();
    }

    public static string base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    public static string base64Decode(string base64EncodedData)
    {
        // An empty save file decodes to an empty string; text that is not valid base64 makes
        // FromBase64String throw.
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    private static string GenerateMD5(string text)
    {
        MD5 md5 = MD5.Create();
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] hash = md5.ComputeHash(inputBytes);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "X2" gives two uppercase hex digits per byte, so the 16-byte MD5 becomes 32
            // characters.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
