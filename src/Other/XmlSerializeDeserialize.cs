/*
 * Loads, edits and saves three XML databases kept in Unity's streaming assets folder: hand, elbow
 * and aim fixer poses for ranged weapons, left-hand poses for sling throwables, and level object
 * positions together with campaign mission progress. Awake reads all three into static fields
 * once. From then on every static method reads or changes those shared objects in place. The
 * weapon and throwable save paths copy transforms from a driver's rig into a position record, file
 * it under an item ID and then a character name, and rewrite the whole file. The level and mission
 * methods only change memory until SaveLevelPosToFile writes it out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Other
{
    /// <summary>
    /// Every piece of data lives in static fields, so all instances and all callers share the same
    /// three databases. The nested classes define the XML shape, which XmlSerializer writes from
    /// their public read/write properties and public fields.
    /// </summary>
    public class XmlSerializeDeserialize : GenSingleton<XmlSerializeDeserialize>
    {
        /// <summary>
        /// Backing store for RWeaponPosDb. SavePositionedRangedWeaponData reads this field
        /// directly, so it must already hold the database that Awake loaded.
        /// </summary>
        private static XmlSerializeDeserialize.WeaponPosDB weaponPosDb;
        /// <summary>
        /// Backing store for SlingThrowablePosDb. It is read directly by
        /// SavePositionedSlingThrowableData and by the sling save helper.
        /// </summary>
        private static XmlSerializeDeserialize.SlingThrowablePosDB throwablePosDB;
        /// <summary>
        /// Unlike the other two databases, this one is never created lazily. It stays null until
        /// Awake loads level_data.xml, and every mission and level method dereferences it without a
        /// check.
        /// </summary>
        public static XmlSerializeDeserialize.LevelObjectDB levelPosDb;
        /// <summary>
        /// Creates an empty WeaponPosDB on first read if the field is still null, so code that runs
        /// before Awake gets an empty database instead of null. The setter is private and is only
        /// used by Awake.
        /// </summary>
        public static XmlSerializeDeserialize.WeaponPosDB RWeaponPosDb
        {
            get
            {
                XmlSerializeDeserialize.WeaponPosDB result;
                // The assignment inside the condition reads the field once and keeps the value in
                // result for both branches.
                if ((result = XmlSerializeDeserialize.weaponPosDb) == null)
                {
                    result = (XmlSerializeDeserialize.weaponPosDb = new XmlSerializeDeserialize.WeaponPosDB());
                }
                return result;
            }
            private set
            {
                XmlSerializeDeserialize.weaponPosDb = value;
            }
        }
        /// <summary>
        /// Same lazy pattern as RWeaponPosDb: an empty SlingThrowablePosDB is created on first read
        /// if nothing has been loaded yet.
        /// </summary>
        public static XmlSerializeDeserialize.SlingThrowablePosDB SlingThrowablePosDb
        {
            get
            {
                XmlSerializeDeserialize.SlingThrowablePosDB result;
                if ((result = XmlSerializeDeserialize.throwablePosDB) == null)
                {
                    result = (XmlSerializeDeserialize.throwablePosDB = new XmlSerializeDeserialize.SlingThrowablePosDB());
                }
                return result;
            }
            private set
            {
                XmlSerializeDeserialize.throwablePosDB = value;
            }
        }
        /// <summary>
        /// The three files are loaded before base.Awake runs, and only while the singleton's loaded
        /// flag is false. If a file is missing, File.OpenText throws, so the remaining loads and
        /// base.Awake are skipped.
        /// </summary>
        protected override void Awake()
        {
            if (!GenSingleton<XmlSerializeDeserialize>.loaded)
            {
                // The weapon loader is the only one that takes a path. That lets
                // LoadAddedWeaponPosDB reuse it for extra files, while the other two loaders build
                // fixed paths themselves.
                XmlSerializeDeserialize.RWeaponPosDb = this.LoadGetWeaponPosDB(Application.streamingAssetsPath + "/ranged_weapon_positions.xml");
                XmlSerializeDeserialize.SlingThrowablePosDb = this.LoadGetSlingThrowablePosDB();


                // After this line levelPosDb holds whatever level_data.xml contained. Its two
                // lists may be null if the file has no matching elements.
                XmlSerializeDeserialize.levelPosDb = this.LoadGetLevelPosDB();

            }
            base.Awake();
        }
        /// <summary>
        /// Every loader in this class reads through this reader. With DTD processing prohibited, a
        /// document that contains a DOCTYPE makes XmlReader throw an XmlException. With a null
        /// resolver, no external entities or schemas are fetched.
        /// </summary>
        private static XmlReader CreateSafeXmlReader(TextReader textReader)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            return XmlReader.Create(textReader, settings);
        }
        /// <summary>
        /// Opens the file as text and deserializes it as a WeaponPosDB. A missing file or malformed
        /// XML throws out of this method. The StreamReader is disposed when the using block ends,
        /// even on an exception.
        /// </summary>
        public XmlSerializeDeserialize.WeaponPosDB LoadGetWeaponPosDB(string path)
        {
            using (StreamReader streamReader = File.OpenText(path))
            {
                return new XmlSerializer(typeof(XmlSerializeDeserialize.WeaponPosDB)).Deserialize(XmlSerializeDeserialize.CreateSafeXmlReader(streamReader)) as XmlSerializeDeserialize.WeaponPosDB;
            }
        }
        /// <summary>
        /// Walks each listed folder recursively and appends the weapon entries from every file
        /// whose name ends in ".xml" (a case-sensitive check) to the shared RWeaponPosDb. Folders
        /// that don't exist are skipped without a message. A file that fails to parse throws and
        /// stops the remaining folders.
        /// </summary>
        public void LoadAddedWeaponPosDB(List<string> _steamPath)
        {
            foreach (string folder in _steamPath)
            {
                if (Directory.Exists(folder))
                {
                    // SearchOption.AllDirectories includes files in subfolders at any depth, not
                    // just the top level.
                    FileInfo[] files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories);
                    for (int i = 0; i < files.Length; i++)
                    {
                        if (files[i].Name.EndsWith(".xml"))
                        {
                            // Each file is parsed on its own. The entries are then moved into the
                            // shared database, so the returned object is discarded.
                            XmlSerializeDeserialize.WeaponPosDB weaponPosDB = this.LoadGetWeaponPosDB(files[i].FullName);
                            if (weaponPosDB.AllRangedWeaponPositionsForAllChars.Count != 0)
                            {
                                foreach (XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions item in weaponPosDB.AllRangedWeaponPositionsForAllChars)
                                {
                                    // Entries are appended without checking WeaponItemID. If an
                                    // added file repeats an ID that is already loaded, both
                                    // entries stay in the list, and the lookup methods return
                                    // whichever comes first, which is the one loaded earlier.
                                    XmlSerializeDeserialize.RWeaponPosDb.AllRangedWeaponPositionsForAllChars.Add(item);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads sling_throwable_positions.xml from the streaming assets folder. A missing or
        /// malformed file throws, just as in LoadGetWeaponPosDB.
        /// </summary>
        public XmlSerializeDeserialize.SlingThrowablePosDB LoadGetSlingThrowablePosDB()
        {
            XmlSerializeDeserialize.SlingThrowablePosDB result;
            using (StreamReader streamReader = File.OpenText(Application.streamingAssetsPath + "/sling_throwable_positions.xml"))
            {
                result = (new XmlSerializer(typeof(XmlSerializeDeserialize.SlingThrowablePosDB)).Deserialize(XmlSerializeDeserialize.CreateSafeXmlReader(streamReader)) as XmlSerializeDeserialize.SlingThrowablePosDB);
            }
            return result;
        }
        /// <summary>
        /// Overwrites ranged_weapon_positions.xml (append is false) with the whole database as
        /// UTF-8. It returns true whenever serialization finishes; any IO or serializer error
        /// propagates as an exception, not as false.
        /// </summary>
        public static bool SaveWeaponPosDbToFile(XmlSerializeDeserialize.WeaponPosDB _weaponPosDb)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(XmlSerializeDeserialize.WeaponPosDB));
            using (StreamWriter streamWriter = new StreamWriter(Application.streamingAssetsPath + "/ranged_weapon_positions.xml", false, Encoding.UTF8))
            {
                xmlSerializer.Serialize(streamWriter, _weaponPosDb);
            }
            return true;
        }
        /// <summary>
        /// Same as SaveWeaponPosDbToFile, but serializes the throwable database to
        /// sling_throwable_positions.xml.
        /// </summary>
        public static bool SaveSlingThrowablePosDbToFile(XmlSerializeDeserialize.SlingThrowablePosDB _slingThrowablePosDb)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(XmlSerializeDeserialize.SlingThrowablePosDB));
            using (StreamWriter streamWriter = new StreamWriter(Application.streamingAssetsPath + "/sling_throwable_positions.xml", false, Encoding.UTF8))
            {
                xmlSerializer.Serialize(streamWriter, _slingThrowablePosDb);
            }
            return true;
        }
        /// <summary>
        /// Entry point for saving a hand-tuned weapon pose. It refuses outside play mode or without
        /// a driver, needs a PosDataID other than -1, then files the pose into the in-memory
        /// database and rewrites the weapon file.
        /// </summary>
        public static bool SavePositionedRangedWeaponData(RangedWeaponDriver _rWeapon_Driver, RangedWeapon _rWeapon)
        {
            if (!Application.isPlaying)
            {
                Debug.Log("You can't save position data if the game is not playing");
                return false;
            }
            bool result;
            if (_rWeapon_Driver == null)
            {
                result = false;
            }
            else
            {
                // PosDataID is the key under which the pose is filed. -1 is treated as "no ID", so
                // nothing is written in that case.
                int posDataID = _rWeapon.PosDataID;
                if (posDataID == -1)
                {
                    Debug.Log("Cant save, unable to get inventory item id of weapon...");
                    result = false;
                }
                else
                {
                    // Captures the current rig state into the database first. The file write on
                    // the next line then includes the new entry.
                    XmlSerializeDeserialize.SaveARangedWeaponPosDataForACharacterToDB(XmlSerializeDeserialize.weaponPosDb, posDataID, _rWeapon_Driver, _rWeapon);
                    result = XmlSerializeDeserialize.SaveWeaponPosDbToFile(XmlSerializeDeserialize.weaponPosDb);
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Throwable counterpart of SavePositionedRangedWeaponData. It uses the same play-mode,
        /// driver and -1 checks, then updates the throwable database and rewrites its file.
        /// </summary>
        public static bool SavePositionedSlingThrowableData(SlingThrowableDriver _slingT_Driver, SlingThrowable _slingThrowable)
        {
            if (!Application.isPlaying)
            {
                Debug.Log("You can't save position data if the game is not playing");
                return false;
            }
            bool result;
            if (_slingT_Driver == null)
            {
                result = false;
            }
            else
            {
                int posDataID = _slingThrowable.PosDataID;
                if (posDataID == -1)
                {
                    Debug.Log("Cant save, unable to get inventory item id of sling throwable...");
                    result = false;
                }
                else
                {
                    // Must run before the file save so the serialized database contains the
                    // captured left-hand pose.
                    XmlSerializeDeserialize.SaveASlingThrowablePosDataForACharacterToDB(XmlSerializeDeserialize.throwablePosDB, posDataID, _slingT_Driver, _slingThrowable);
                    result = XmlSerializeDeserialize.SaveSlingThrowablePosDbToFile(XmlSerializeDeserialize.throwablePosDB);
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds or updates the sling pose record for the driver's agent and files it under the
        /// item ID and agent name. The write targets the static throwablePosDB; when called from
        /// SavePositionedSlingThrowableData, that is the same object as the argument.
        /// </summary>
        private static void SaveASlingThrowablePosDataForACharacterToDB(XmlSerializeDeserialize.SlingThrowablePosDB _throwablePosDb, int _slingThrowableItemID, SlingThrowableDriver _slingT_driver, SlingThrowable _slingThrowable)
        {
            // The driver and AgentTransform are Unity objects, so these checks also fail for
            // destroyed objects. If either fails, the method returns without touching the
            // database.
            if (_slingT_driver && _slingT_driver.AgentTransform)
            {
                // Reuses the driver's own UserSlingThrowablePosData object when it has one, so the
                // values written below also change that live object. Otherwise a fresh record
                // starts with an identity rotation.
                XmlSerializeDeserialize.SlingThrowablePositionData slingThrowablePositionData = (_slingT_driver.UserSlingThrowablePosData == null) ? new XmlSerializeDeserialize.SlingThrowablePositionData() : _slingT_driver.UserSlingThrowablePosData;
                // The left-hand pose is copied only when a TempLeftHandFixer exists. Without it,
                // the record keeps its previous or default values.
                if (_slingT_driver.TempLeftHandFixer)
                {
                    slingThrowablePositionData.LeftHandPos = _slingT_driver.TempLeftHandFixer.localPosition;
                    slingThrowablePositionData.LeftHandRot = _slingT_driver.TempLeftHandFixer.localRotation;
                }
                XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions singleSlingThrowableAllCharacterThrowablePositions;
                // Finds the entry for this item ID, or creates and appends an empty one, so the
                // character list below always exists.
                if ((singleSlingThrowableAllCharacterThrowablePositions = XmlSerializeDeserialize.throwablePosDB.AllCharacterThrowablePositions.FirstOrDefault((XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions x) => x.ThrowableItemID == _slingThrowableItemID)) == null)
                {
                    XmlSerializeDeserialize.throwablePosDB.AllCharacterThrowablePositions.Add(singleSlingThrowableAllCharacterThrowablePositions = new XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions(_slingThrowableItemID));
                }
                // A character entry is added only if no stored name contains the agent's name; an
                // existing entry is never replaced. Edits therefore reach an existing entry only
                // if UserSlingThrowablePosData is the same object that entry holds. This check
                // tests stored.Contains(agent), while the lookups test character.Contains(stored).
                // For example, stored "Soldier_A" with agent "Soldier" counts as present here, yet
                // a lookup for "Soldier" won't find it.
                if (singleSlingThrowableAllCharacterThrowablePositions.charThrowablePositions.FirstOrDefault((XmlSerializeDeserialize.SlingThrowablePositionsForACharacter x) => x.CharacterUniqueName.Contains(_slingT_driver.AgentThrowableProps.AgentThrowableUserName)) == null)
                {
                    singleSlingThrowableAllCharacterThrowablePositions.charThrowablePositions.Add(new XmlSerializeDeserialize.SlingThrowablePositionsForACharacter(_slingT_driver.AgentThrowableProps.AgentThrowableUserName, slingThrowablePositionData));
                }
            }
        }
        /// <summary>
        /// Builds or updates the weapon pose record for the driver's agent and files it under the
        /// weapon ID and agent name in RWeaponPosDb. Nothing happens without a live driver, an
        /// AgentTransform and a bone set.
        /// </summary>
        private static void SaveARangedWeaponPosDataForACharacterToDB(XmlSerializeDeserialize.WeaponPosDB _weaponPosDb, int _weaponItemID, RangedWeaponDriver _rWeapon_Driver, RangedWeapon _rWeapon)
        {
            if (_rWeapon_Driver && _rWeapon_Driver.AgentTransform && _rWeapon_Driver.RWeaponCharBones != null)
            {
                // Without user data, the new record starts with three empty aim fixers (SIGHT,
                // HIPFIRE, BLINDUP), each with identity rotations. With user data, that live
                // object is edited in place.
                XmlSerializeDeserialize.RangedWeaponPositionData rangedWeaponPositionData = (_rWeapon_Driver.UserWeaponPosData == null) ? new XmlSerializeDeserialize.RangedWeaponPositionData(0) : _rWeapon_Driver.UserWeaponPosData;
                XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions singleRangedWeaponAllCharacterWeaponPositions;
                // Rig poses are read only while the weapon is pulled out. A holstered weapon still
                // gets a database entry, but its values are not refreshed.
                if (_rWeapon.IsPulledOut)
                {
                    // The right-hand and clip left-hand fixers are saved in every pulled-out
                    // state, whether aiming or not.
                    rangedWeaponPositionData.AnimRightHandPos = _rWeapon_Driver.RWeaponCharBones.RightHandFixer.localPosition;
                    rangedWeaponPositionData.AnimRightHandRot = _rWeapon_Driver.RWeaponCharBones.RightHandFixer.localRotation;
                    rangedWeaponPositionData.ClipLeftHandPos = _rWeapon_Driver.RWeaponCharBones.LeftHandFixer.localPosition;
                    rangedWeaponPositionData.ClipLeftHandRot = _rWeapon_Driver.RWeaponCharBones.LeftHandFixer.localRotation;
                    // What else gets saved depends on the state. When not aiming, only the forward
                    // left elbow hint is stored as the idle hint. When aiming, the full fixer set
                    // for the current aim type is stored, so each aim type has to be tuned and
                    // saved separately.
                    if (!_rWeapon.IsAiming)
                    {
                        rangedWeaponPositionData.IdleLeftElbowHintPos = _rWeapon_Driver.RWeaponCharBones.LeftElbowHintFixerFw.localPosition;
                    }
                    else
                    {
                        // Looks up the fixer for the active aim type. If the record has none for
                        // that type yet, one is created with identity rotations and appended.
                        XmlSerializeDeserialize.AimPositionFixer aimPosFixer = rangedWeaponPositionData.GetAimPosFixer(_rWeapon.CurrentAimType);
                        if (aimPosFixer == null)
                        {
                            rangedWeaponPositionData.AimPosFixers.Add(aimPosFixer = new XmlSerializeDeserialize.AimPositionFixer(_rWeapon.CurrentAimType));
                        }
                        // Overwrites every directional position, rotation and elbow hint of this
                        // aim type with the bones' current local transforms. Other aim types are
                        // left unchanged.
                        aimPosFixer.CopyFrom(_rWeapon_Driver.RWeaponCharBones);
                        if (_rWeapon_Driver.UserWeaponPosData != null)
                        {
                            foreach (XmlSerializeDeserialize.AimPositionFixer item in _rWeapon_Driver.UserWeaponPosData.AimPosFixers)
                            {
                                if (rangedWeaponPositionData.AimPosFixers.FirstOrDefault((XmlSerializeDeserialize.AimPositionFixer x) => x.AimType == item.AimType) == null)
                                {
                                    rangedWeaponPositionData.AimPosFixers.Add(new XmlSerializeDeserialize.AimPositionFixer(item));
                                }
                            }
                        }
                    }
                }
                // Uses the same find-or-create step by ID as the sling path, but against
                // RWeaponPosDb.
                if ((singleRangedWeaponAllCharacterWeaponPositions = XmlSerializeDeserialize.RWeaponPosDb.AllRangedWeaponPositionsForAllChars.FirstOrDefault((XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions x) => x.WeaponItemID == _weaponItemID)) == null)
                {
                    XmlSerializeDeserialize.RWeaponPosDb.AllRangedWeaponPositionsForAllChars.Add(singleRangedWeaponAllCharacterWeaponPositions = new XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions(_weaponItemID));
                }
                // Add-only, with the same name test as the sling path: an existing character entry
                // whose stored name contains the agent name is left in place, not overwritten.
                if (singleRangedWeaponAllCharacterWeaponPositions.charWeaponPositions.FirstOrDefault((XmlSerializeDeserialize.RangedWeaponPositionsForACharacter x) => x.CharacterUniqueName.Contains(_rWeapon_Driver.AgentWeaponProps.AgentWeaponUserName)) == null)
                {
                    singleRangedWeaponAllCharacterWeaponPositions.charWeaponPositions.Add(new XmlSerializeDeserialize.RangedWeaponPositionsForACharacter(_rWeapon_Driver.AgentWeaponProps.AgentWeaponUserName, rangedWeaponPositionData));
                }
            }
        }
        /// <summary>
        /// Returns the live per-character list of the first entry whose ThrowableItemID matches, so
        /// changes to the list change the database. Returns null if no entry has that ID.
        /// </summary>
        public static List<XmlSerializeDeserialize.SlingThrowablePositionsForACharacter> GetAllSlingThrowablePositionsForCharacters(XmlSerializeDeserialize.SlingThrowablePosDB _slingThrowablePosDb, int _weaponItemID)
        {
            if (_slingThrowablePosDb.AllCharacterThrowablePositions != null)
            {
                foreach (XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions singleSlingThrowableAllCharacterThrowablePositions in _slingThrowablePosDb.AllCharacterThrowablePositions)
                {
                    if (singleSlingThrowableAllCharacterThrowablePositions.ThrowableItemID == _weaponItemID)
                    {
                        return singleSlingThrowableAllCharacterThrowablePositions.charThrowablePositions;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the live per-character list of the first weapon entry with a matching
        /// WeaponItemID, or null if there is none. When IDs are duplicated, the earliest entry
        /// wins.
        /// </summary>
        public static List<XmlSerializeDeserialize.RangedWeaponPositionsForACharacter> GetAllRangedWeaponPositionsForCharacters(XmlSerializeDeserialize.WeaponPosDB _weaponPosDb, int _weaponItemID)
        {
            if (_weaponPosDb.AllRangedWeaponPositionsForAllChars != null)
            {
                foreach (XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions singleRangedWeaponAllCharacterWeaponPositions in _weaponPosDb.AllRangedWeaponPositionsForAllChars)
                {
                    if (singleRangedWeaponAllCharacterWeaponPositions.WeaponItemID == _weaponItemID)
                    {
                        return singleRangedWeaponAllCharacterWeaponPositions.charWeaponPositions;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Looks through the item's character entries in list order and returns the first one whose
        /// stored name is a substring of the given character name. For example, stored "Soldier"
        /// matches the character "Soldier_Heavy(Clone)". Returns null if the item or a match is
        /// missing.
        /// </summary>
        public static XmlSerializeDeserialize.SlingThrowablePositionsForACharacter GetMatchingCharacterSlingThrowablePosData(XmlSerializeDeserialize.SlingThrowablePosDB _weaponPosDb, int _weaponItemID, string character)
        {
            List<XmlSerializeDeserialize.SlingThrowablePositionsForACharacter> allSlingThrowablePositionsForCharacters;
            if ((allSlingThrowablePositionsForCharacters = XmlSerializeDeserialize.GetAllSlingThrowablePositionsForCharacters(_weaponPosDb, _weaponItemID)) != null)
            {
                foreach (XmlSerializeDeserialize.SlingThrowablePositionsForACharacter slingThrowablePositionsForACharacter in allSlingThrowablePositionsForCharacters)
                {
                    // The caller's string is tested for containing the stored name. Because of
                    // this direction, a short stored name can match many character names, and the
                    // first one in the list takes precedence.
                    if (character.Contains(slingThrowablePositionsForACharacter.CharacterUniqueName))
                    {
                        return slingThrowablePositionsForACharacter;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Weapon version of the substring match: it returns the first character entry whose stored
        /// name appears inside the given character string, or null.
        /// </summary>
        public static XmlSerializeDeserialize.RangedWeaponPositionsForACharacter GetMatchingCharacterWeaponPosData(XmlSerializeDeserialize.WeaponPosDB _weaponPosDb, int _weaponItemID, string character)
        {
            List<XmlSerializeDeserialize.RangedWeaponPositionsForACharacter> allRangedWeaponPositionsForCharacters;
            if ((allRangedWeaponPositionsForCharacters = XmlSerializeDeserialize.GetAllRangedWeaponPositionsForCharacters(_weaponPosDb, _weaponItemID)) != null)
            {
                foreach (XmlSerializeDeserialize.RangedWeaponPositionsForACharacter rangedWeaponPositionsForACharacter in allRangedWeaponPositionsForCharacters)
                {
                    if (character.Contains(rangedWeaponPositionsForACharacter.CharacterUniqueName))
                    {
                        return rangedWeaponPositionsForACharacter;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Unwraps the matched character entry to its pose record. The returned record is the one
        /// stored in the database, not a copy.
        /// </summary>
        public static XmlSerializeDeserialize.SlingThrowablePositionData GetSlingThrowablePositionsForSingleCharacter(XmlSerializeDeserialize.SlingThrowablePosDB _slingThrowablePosDb, int _slingThrowableItemID, string characterName)
        {
            XmlSerializeDeserialize.SlingThrowablePositionsForACharacter matchingCharacterSlingThrowablePosData = XmlSerializeDeserialize.GetMatchingCharacterSlingThrowablePosData(_slingThrowablePosDb, _slingThrowableItemID, characterName);
            if (matchingCharacterSlingThrowablePosData == null)
            {
                return null;
            }
            return matchingCharacterSlingThrowablePosData.allWeaponPositions;
        }
        /// <summary>
        /// Returns the stored RangedWeaponPositionData for this weapon and character, or null when
        /// either lookup step fails. Edits to the result change the database directly.
        /// </summary>
        public static XmlSerializeDeserialize.RangedWeaponPositionData GetRangedWeaponPositionsForSingleCharacter(XmlSerializeDeserialize.WeaponPosDB _weaponPosDb, int _weaponItemID, string character)
        {
            XmlSerializeDeserialize.RangedWeaponPositionsForACharacter matchingCharacterWeaponPosData = XmlSerializeDeserialize.GetMatchingCharacterWeaponPosData(_weaponPosDb, _weaponItemID, character);
            if (matchingCharacterWeaponPosData == null)
            {
                return null;
            }
            return matchingCharacterWeaponPosData.allWeaponPositions;
        }
        /// <summary>
        /// Reads level_data.xml into a LevelObjectDB. Lists that are absent from the file stay
        /// null, because LevelObjectDB doesn't initialize them.
        /// </summary>
        public XmlSerializeDeserialize.LevelObjectDB LoadGetLevelPosDB()
        {
            XmlSerializeDeserialize.LevelObjectDB result;
            using (StreamReader streamReader = File.OpenText(Application.streamingAssetsPath + "/level_data.xml"))
            {
                result = (new XmlSerializer(typeof(XmlSerializeDeserialize.LevelObjectDB)).Deserialize(XmlSerializeDeserialize.CreateSafeXmlReader(streamReader)) as XmlSerializeDeserialize.LevelObjectDB);
            }
            return result;
        }

        /// <summary>
        /// The only method that writes level and mission data to disk. The Save/Get methods below
        /// change levelPosDb in memory only, so this call is needed to keep their changes.
        /// </summary>
        public static void SaveLevelPosToFile()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(XmlSerializeDeserialize.LevelObjectDB));
            using (StreamWriter streamWriter = new StreamWriter(Application.streamingAssetsPath +  "/level_data.xml", false, Encoding.UTF8))
            {
                xmlSerializer.Serialize(streamWriter, levelPosDb);
            }
            print("saved leveldata");
        }

        /// <summary>
        /// Stores the position code and the current time in every mission record whose
        /// campaignDataCode equals the current campaign id. The loop doesn't stop at the first
        /// match. The method then calls TryGenSaveTag whether or not a record was found; it never
        /// writes the file itself.
        /// </summary>
        public static void SavePosCode(string _posCode)
        {
            int id = GameManager.Instance.campaign.campaignId;
            bool find = false;
            foreach (XmlSerializeDeserialize.MissionData _missionData in levelPosDb.missionDatas)
            {
                if(id == _missionData.campaignDataCode)
                {
                    _missionData.playerSavePosition = _posCode;
                    // DateTime.Now.ToString() uses the current culture's format, so the stored
                    // text differs between machines with different regional settings.
                    _missionData.saveDate = DateTime.Now.ToString();
                    find = true;
                }
            }
            if (!find)
            {
                print("no campaignData find witn id" + id);
            }
            GameManager.Instance.TryGenSaveTag();
        }

        /// <summary>
        /// Sets one progress slot in the in-memory record for the current campaign; nothing is
        /// written to disk. _missionCode indexes missionProgress directly, so for arrays made by
        /// GetMatchingMissionData only 0 to 15 are valid, and anything else throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void SaveMatchingMissionDataToFile(int _missionCode, int  _phasesInt)
        {
            int id = GameManager.Instance.campaign.campaignId;
            bool find = false;
            foreach (XmlSerializeDeserialize.MissionData _missionData in levelPosDb.missionDatas)
            {
                if (id == _missionData.campaignDataCode)
                {
                    _missionData.missionProgress[_missionCode] = _phasesInt;                   
                    find = true;
                }
            }
            if (!find)
            {
                print("no campaignData find witn id" + id);
            }
        }

        /// <summary>
        /// Replaces the object list for the given code, or appends a new entry when no entry has
        /// that code. The caller's list is stored by reference, so later changes to it show up in
        /// the database. Nothing is written to disk.
        /// </summary>
        public static void SaveMatchingLevelPosToFile(int _positionDataCode, List<XmlSerializeDeserialize.LevelObjectPosition> _positionData)
        {
            bool find = false;
            foreach (XmlSerializeDeserialize.LevelObjectPositionForOneLevel _levelObjectPositionForOneLevel in levelPosDb.levelPositions)
            {
                if (_positionDataCode == _levelObjectPositionForOneLevel.positionDataCode)
                {
                    // Every entry with this code gets the same list; the loop doesn't stop at the
                    // first match.
                    _levelObjectPositionForOneLevel.objectPositions = _positionData;
                    find = true;
                }
            }
            if (!find)
            {
                XmlSerializeDeserialize.LevelObjectPositionForOneLevel _newLevelObjectPositionForOneLevel
                    = new XmlSerializeDeserialize.LevelObjectPositionForOneLevel
                    {
                        positionDataCode = _positionDataCode,
                        objectPositions = _positionData
                    };
                levelPosDb.levelPositions.Add(_newLevelObjectPositionForOneLevel);
                print("new levelPosition add witn id" + _positionDataCode);
            }
        }

        /// <summary>
        /// Returns the first mission record whose campaignDataCode equals id, creating and
        /// appending a fresh one when none exists. The fresh record has 16 zeroed progress slots,
        /// the given entrance code and the current time.
        /// </summary>
        public static XmlSerializeDeserialize.MissionData GetMatchingMissionData(int id, string _newGameEnrtanCode,bool setfornew)
        {
            XmlSerializeDeserialize.MissionData missionData = null;
            foreach (XmlSerializeDeserialize.MissionData _missionData in levelPosDb.missionDatas)
            {
                if (id == _missionData.campaignDataCode)
                {
                    missionData = _missionData;
                    break;
                }
            }

            if(missionData == null)
            {
                XmlSerializeDeserialize.MissionData _newMissionData
                    = new XmlSerializeDeserialize.MissionData
                    {
                        campaignDataCode = id,
                        missionProgress = new int[16],
                        playerSavePosition = _newGameEnrtanCode,
                        saveDate = DateTime.Now.ToString()
                    };
                levelPosDb.missionDatas.Add(_newMissionData);
                print("new campaignData add witn id" + id);
                missionData = _newMissionData;
            }

            // The reset below goes through SaveMatchingMissionDataToFile and SavePosCode, which
            // pick records by GameManager's current campaign id, not by the id argument. The
            // returned record is reset only when the two ids are equal. For example, with id 3 and
            // a current campaign of 5, record 5 is reset and record 3 is returned untouched.
            if (setfornew)
            {
                // Zeroes all 16 progress slots. Each call scans every mission record, so this
                // costs 16 passes over the list.
                for (int i = 0; i < 16; i++)
                {
                    SaveMatchingMissionDataToFile(i, 0);

                }
                // Also stamps the save date and triggers TryGenSaveTag. That happens here once,
                // after the progress reset.
                SavePosCode(_newGameEnrtanCode);               
            }

            return missionData;
        }

        /// <summary>
        /// Returns the live object list of the first entry with a matching code, or null when the
        /// code is unknown. SaveMatchingLevelPosToFile creates that entry.
        /// </summary>
        public static List<XmlSerializeDeserialize.LevelObjectPosition> GetMatchingLevelObjectPosition(int _positionDataCode)
        {
            foreach (XmlSerializeDeserialize.LevelObjectPositionForOneLevel _levelObjectPositionForOneLevel in levelPosDb.levelPositions)
            {
                if(_positionDataCode == _levelObjectPositionForOneLevel.positionDataCode)
                {
                    return _levelObjectPositionForOneLevel.objectPositions;
                }
            }
            return null;
        }

        /// <summary>
        /// Root of the throwable XML file. The list property lazily creates itself, so callers
        /// never see null even if the file sets it to null.
        /// </summary>
        [Serializable]
        public class SlingThrowablePosDB
        {
            private List<XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions> allCharacterThrowablePositions;
            public List<XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions> AllCharacterThrowablePositions
            {
                get
                {
                    if (this.allCharacterThrowablePositions == null)
                    {
                        this.allCharacterThrowablePositions = new List<XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions>();
                    }
                    return this.allCharacterThrowablePositions;
                }
                set
                {
                    this.allCharacterThrowablePositions = value;
                }
            }
            public SlingThrowablePosDB()
            {
                this.allCharacterThrowablePositions = new List<XmlSerializeDeserialize.SingleSlingThrowableAllCharacterThrowablePositions>();
            }
        }
        /// <summary>
        /// Root of the weapon XML file. Both the constructor and the getter ensure the list exists,
        /// so code can add entries without a null check.
        /// </summary>
        [Serializable]
        public class WeaponPosDB
        {
            private List<XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions> allRangedWeaponPositionsForAllChars;
            public List<XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions> AllRangedWeaponPositionsForAllChars
            {
                get
                {
                    if (this.allRangedWeaponPositionsForAllChars == null)
                    {
                        this.allRangedWeaponPositionsForAllChars = new List<XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions>();
                    }
                    return this.allRangedWeaponPositionsForAllChars;
                }
                set
                {
                    this.allRangedWeaponPositionsForAllChars = value;
                }
            }
            public WeaponPosDB()
            {
                this.allRangedWeaponPositionsForAllChars = new List<XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions>();
            }
        }
        /// <summary>
        /// Groups all per-character sling poses for one throwable item ID. XmlSerializer writes the
        /// public ThrowableItemID property and the public charThrowablePositions list.
        /// </summary>
        [Serializable]
        public class SingleSlingThrowableAllCharacterThrowablePositions
        {
            [SerializeField]
            private int throwableItemID;
            public List<XmlSerializeDeserialize.SlingThrowablePositionsForACharacter> charThrowablePositions;
            public int ThrowableItemID
            {
                get
                {
                    return this.throwableItemID;
                }
                set
                {
                    this.throwableItemID = value;
                }
            }
            /// <summary>
            /// Parameterless constructor for XmlSerializer. It starts with an empty list, and
            /// deserialized entries are added to it.
            /// </summary>
            public SingleSlingThrowableAllCharacterThrowablePositions()
            {
                this.charThrowablePositions = new List<XmlSerializeDeserialize.SlingThrowablePositionsForACharacter>();
            }
            /// <summary>
            /// Used by the save path when an item ID has no entry yet; the character list starts
            /// empty.
            /// </summary>
            public SingleSlingThrowableAllCharacterThrowablePositions(int _throwableItemID)
            {
                this.throwableItemID = _throwableItemID;
                this.charThrowablePositions = new List<XmlSerializeDeserialize.SlingThrowablePositionsForACharacter>();
            }
        }
        /// <summary>
        /// Groups all per-character weapon poses for one weapon item ID. It is found through
        /// WeaponItemID by the lookup and save methods.
        /// </summary>
        [Serializable]
        public class SingleRangedWeaponAllCharacterWeaponPositions
        {
            [SerializeField]
            private int weaponItemID;
            public List<XmlSerializeDeserialize.RangedWeaponPositionsForACharacter> charWeaponPositions;
            public int WeaponItemID
            {
                get
                {
                    return this.weaponItemID;
                }
                set
                {
                    this.weaponItemID = value;
                }
            }
            /// <summary>
            /// Parameterless constructor used during deserialization. It starts with an empty
            /// character list.
            /// </summary>
            public SingleRangedWeaponAllCharacterWeaponPositions()
            {
                this.charWeaponPositions = new List<XmlSerializeDeserialize.RangedWeaponPositionsForACharacter>();
            }
            public SingleRangedWeaponAllCharacterWeaponPositions(int _weaponItemID)
            {
                this.weaponItemID = _weaponItemID;
                this.charWeaponPositions = new List<XmlSerializeDeserialize.RangedWeaponPositionsForACharacter>();
            }
        }
        /// <summary>
        /// Pairs a character name with that character's sling pose. The name is compared by
        /// substring, not by equality, in both the save and lookup paths.
        /// </summary>
        [Serializable]
        public class SlingThrowablePositionsForACharacter
        {
            [SerializeField]
            private string characterUniqueName;
            public XmlSerializeDeserialize.SlingThrowablePositionData allWeaponPositions;
            public string CharacterUniqueName
            {
                get
                {
                    return this.characterUniqueName;
                }
                set
                {
                    this.characterUniqueName = value;
                }
            }
            public SlingThrowablePositionsForACharacter()
            {
            }
            /// <summary>
            /// Stores the given pose object by reference, so later edits to that object show up in
            /// this entry and in the next file save.
            /// </summary>
            public SlingThrowablePositionsForACharacter(string _characterUniqueName, XmlSerializeDeserialize.SlingThrowablePositionData _rpData)
            {
                this.allWeaponPositions = _rpData;
                this.characterUniqueName = _characterUniqueName;
            }
        }
        /// <summary>
        /// Pairs a character name with that character's weapon pose record. The lookups return
        /// allWeaponPositions from here.
        /// </summary>
        [Serializable]
        public class RangedWeaponPositionsForACharacter
        {
            [SerializeField]
            private string characterUniqueName;
            public XmlSerializeDeserialize.RangedWeaponPositionData allWeaponPositions;
            public string CharacterUniqueName
            {
                get
                {
                    return this.characterUniqueName;
                }
                set
                {
                    this.characterUniqueName = value;
                }
            }
            public RangedWeaponPositionsForACharacter()
            {
            }
            /// <summary>
            /// Keeps a reference to _rpData, not a copy. The driver's user data and the database
            /// entry can therefore be the same object.
            /// </summary>
            public RangedWeaponPositionsForACharacter(string _characterUniqueName, XmlSerializeDeserialize.RangedWeaponPositionData _rpData)
            {
                this.allWeaponPositions = _rpData;
                this.characterUniqueName = _characterUniqueName;
            }
        }
        /// <summary>
        /// Left-hand pose for one sling throwable and one character, stored as a local position and
        /// rotation.
        /// </summary>
        [Serializable]
        public class SlingThrowablePositionData
        {
            [SerializeField]
            private Vector3 leftHandPos;
            [SerializeField]
            private Quaternion leftHandRot;
            public Vector3 LeftHandPos
            {
                get
                {
                    return this.leftHandPos;
                }
                set
                {
                    this.leftHandPos = value;
                }
            }
            public Quaternion LeftHandRot
            {
                get
                {
                    return this.leftHandRot;
                }
                set
                {
                    this.leftHandRot = value;
                }
            }
            public SlingThrowablePositionData()
            {
                // Unity's default Quaternion is all zeros, which is not a valid rotation, so the
                // rotation starts as identity instead.
                this.LeftHandRot = Quaternion.identity;
            }
        }
        /// <summary>
        /// Pose record for one weapon and one character: right-hand and clip left-hand transforms,
        /// the idle left elbow hint, and one AimPositionFixer per aim type. XmlSerializer writes
        /// the public properties.
        /// </summary>
        [Serializable]
        public class RangedWeaponPositionData
        {
            [SerializeField]
            private Vector3 animRightHandPos;
            [SerializeField]
            private Quaternion animRightHandRot;
            [SerializeField]
            private Vector3 idleLeftElbowHintPos;
            [SerializeField]
            private Vector3 leftHandlePos;
            [SerializeField]
            private Quaternion leftHandleRot;
            [SerializeField]
            private Vector3 clipLeftHandPos;
            [SerializeField]
            private Quaternion clipLeftHandRot;
            [SerializeField]
            private List<XmlSerializeDeserialize.AimPositionFixer> aimPosFixers;
            public Vector3 AnimRightHandPos
            {
                get
                {
                    return this.animRightHandPos;
                }
                set
                {
                    this.animRightHandPos = value;
                }
            }
            public Quaternion AnimRightHandRot
            {
                get
                {
                    return this.animRightHandRot;
                }
                set
                {
                    this.animRightHandRot = value;
                }
            }
            public Vector3 IdleLeftElbowHintPos
            {
                get
                {
                    return this.idleLeftElbowHintPos;
                }
                set
                {
                    this.idleLeftElbowHintPos = value;
                }
            }
            public Vector3 ClipLeftHandPos
            {
                get
                {
                    return this.clipLeftHandPos;
                }
                set
                {
                    this.clipLeftHandPos = value;
                }
            }
            public Quaternion ClipLeftHandRot
            {
                get
                {
                    return this.clipLeftHandRot;
                }
                set
                {
                    this.clipLeftHandRot = value;
                }
            }
            public List<XmlSerializeDeserialize.AimPositionFixer> AimPosFixers
            {
                get
                {
                    return this.aimPosFixers;
                }
                set
                {
                    this.aimPosFixers = value;
                }
            }
            /// <summary>
            /// Returns the first fixer for the given aim type, or null. The save path uses null as
            /// the cue to create one.
            /// </summary>
            public XmlSerializeDeserialize.AimPositionFixer GetAimPosFixer(AimType _aimType)
            {
                return this.aimPosFixers.FirstOrDefault((XmlSerializeDeserialize.AimPositionFixer x) => x.AimType == _aimType);
            }
            /// <summary>
            /// Starts with identity rotations and an empty fixer list, unlike the int overload,
            /// which presets three aim types.
            /// </summary>
            private RangedWeaponPositionData()
            {
                this.animRightHandRot = Quaternion.identity;
                this.leftHandleRot = Quaternion.identity;
                this.clipLeftHandRot = Quaternion.identity;
                if (this.aimPosFixers == null)
                {
                    this.aimPosFixers = new List<XmlSerializeDeserialize.AimPositionFixer>();
                }
            }
            /// <summary>
            /// Presets fixers for SIGHT, HIPFIRE and BLINDUP, so GetAimPosFixer finds those three
            /// types without creating them.
            /// </summary>
            public RangedWeaponPositionData(int _dis)
            {
                this.animRightHandRot = Quaternion.identity;
                this.leftHandleRot = Quaternion.identity;
                this.clipLeftHandRot = Quaternion.identity;
                if (this.aimPosFixers == null)
                {
                    this.aimPosFixers = new List<XmlSerializeDeserialize.AimPositionFixer>();
                }
                this.aimPosFixers.Add(new XmlSerializeDeserialize.AimPositionFixer(AimType.SIGHT));
                this.aimPosFixers.Add(new XmlSerializeDeserialize.AimPositionFixer(AimType.HIPFIRE));
                this.aimPosFixers.Add(new XmlSerializeDeserialize.AimPositionFixer(AimType.BLINDUP));
            }
            /// <summary>
            /// Copies the hand poses and clones every aim fixer into new objects, so later edits to
            /// the copy don't affect d. This throws if d or its fixer list is null.
            /// </summary>
            public RangedWeaponPositionData(XmlSerializeDeserialize.RangedWeaponPositionData d)
            {
                this.animRightHandRot = Quaternion.identity;
                this.leftHandleRot = Quaternion.identity;
                this.clipLeftHandRot = Quaternion.identity;
                this.AnimRightHandPos = d.AnimRightHandPos;
                this.AnimRightHandRot = d.AnimRightHandRot;
                this.ClipLeftHandPos = d.ClipLeftHandPos;
                this.ClipLeftHandRot = d.ClipLeftHandRot;
                this.aimPosFixers = new List<XmlSerializeDeserialize.AimPositionFixer>();
                foreach (XmlSerializeDeserialize.AimPositionFixer fixer in d.aimPosFixers)
                {
                    this.aimPosFixers.Add(new XmlSerializeDeserialize.AimPositionFixer(fixer));
                }
            }
        }
        /// <summary>
        /// Rig pose for one aim type: for each of five aim directions (up, forward, down, left,
        /// right) it holds a position, a rotation, and right and left elbow hint positions, plus a
        /// look angle pair and an aim fixer position and rotation.
        /// </summary>
        [Serializable]
        public class AimPositionFixer
        {
            [SerializeField]
            private AimType aimType;
            [SerializeField]
            private Vector3 aimUpPos;
            [SerializeField]
            private Vector3 aimFwPos;
            [SerializeField]
            private Vector3 aimDownPos;
            [SerializeField]
            private Vector3 aimLeftPos;
            [SerializeField]
            private Vector3 aimRightPos;
            [SerializeField]
            private Quaternion aimUpRot;
            [SerializeField]
            private Quaternion aimFwRot;
            [SerializeField]
            private Quaternion aimDownRot;
            [SerializeField]
            private Quaternion aimLeftRot;
            [SerializeField]
            private Quaternion aimRightRot;
            [SerializeField]
            private Vector3 aimUpRightElbowHintPos;
            [SerializeField]
            private Vector3 aimFwRightElbowHintPos;
            [SerializeField]
            private Vector3 aimDownRightElbowHintPos;
            [SerializeField]
            private Vector3 aimLeftRightElbowHintPos;
            [SerializeField]
            private Vector3 aimRightRightElbowHintPos;
            [SerializeField]
            private Vector3 aimUpLeftElbowHintPos;
            [SerializeField]
            private Vector3 aimFwLeftElbowHintPos;
            [SerializeField]
            private Vector3 aimDownLeftElbowHintPos;
            [SerializeField]
            private Vector3 aimLeftLeftElbowHintPos;
            [SerializeField]
            private Vector3 aimRightLeftElbowHintPos;
            [SerializeField]
            private Vector2 lookAngleHV;
            /// <summary>
            /// The AimFixersPos property exposes this Vector2 field as a Vector3 through Unity's
            /// implicit conversions. Setting (1, 2, 3) reads back as (1, 2, 0), so z is lost.
            /// </summary>
            [SerializeField]
            private Vector2 aimFixersPos;
            [SerializeField]
            private Quaternion aimFixersRot;
            public AimType AimType
            {
                get
                {
                    return this.aimType;
                }
                set
                {
                    this.aimType = value;
                }
            }
            public Vector3 AimFixersPos
            {
                get
                {
                    return this.aimFixersPos;
                }
                set
                {
                    this.aimFixersPos = value;
                }
            }
            public Quaternion AimFixersRot
            {
                get
                {
                    return this.aimFixersRot;
                }
                set
                {
                    this.aimFixersRot = value;
                }
            }
            public Vector3 AimUpPos
            {
                get
                {
                    return this.aimUpPos;
                }
                set
                {
                    this.aimUpPos = value;
                }
            }
            public Vector3 AimFwPos
            {
                get
                {
                    return this.aimFwPos;
                }
                set
                {
                    this.aimFwPos = value;
                }
            }
            public Vector3 AimDownPos
            {
                get
                {
                    return this.aimDownPos;
                }
                set
                {
                    this.aimDownPos = value;
                }
            }
            public Vector3 AimLeftPos
            {
                get
                {
                    return this.aimLeftPos;
                }
                set
                {
                    this.aimLeftPos = value;
                }
            }
            public Vector3 AimRightPos
            {
                get
                {
                    return this.aimRightPos;
                }
                set
                {
                    this.aimRightPos = value;
                }
            }
            public Quaternion AimUpRot
            {
                get
                {
                    return this.aimUpRot;
                }
                set
                {
                    this.aimUpRot = value;
                }
            }
            public Quaternion AimFwRot
            {
                get
                {
                    return this.aimFwRot;
                }
                set
                {
                    this.aimFwRot = value;
                }
            }
            public Quaternion AimDownRot
            {
                get
                {
                    return this.aimDownRot;
                }
                set
                {
                    this.aimDownRot = value;
                }
            }
            public Quaternion AimLeftRot
            {
                get
                {
                    return this.aimLeftRot;
                }
                set
                {
                    this.aimLeftRot = value;
                }
            }
            public Quaternion AimRightRot
            {
                get
                {
                    return this.aimRightRot;
                }
                set
                {
                    this.aimRightRot = value;
                }
            }
            public Vector3 AimUpRightElbowHintPos
            {
                get
                {
                    return this.aimUpRightElbowHintPos;
                }
                set
                {
                    this.aimUpRightElbowHintPos = value;
                }
            }
            public Vector3 AimFwRightElbowHintPos
            {
                get
                {
                    return this.aimFwRightElbowHintPos;
                }
                set
                {
                    this.aimFwRightElbowHintPos = value;
                }
            }
            public Vector3 AimDownRightElbowHintPos
            {
                get
                {
                    return this.aimDownRightElbowHintPos;
                }
                set
                {
                    this.aimDownRightElbowHintPos = value;
                }
            }
            public Vector3 AimLeftRightElbowHintPos
            {
                get
                {
                    return this.aimLeftRightElbowHintPos;
                }
                set
                {
                    this.aimLeftRightElbowHintPos = value;
                }
            }
            public Vector3 AimRightRightElbowHintPos
            {
                get
                {
                    return this.aimRightRightElbowHintPos;
                }
                set
                {
                    this.aimRightRightElbowHintPos = value;
                }
            }
            public Vector3 AimUpLeftElbowHintPos
            {
                get
                {
                    return this.aimUpLeftElbowHintPos;
                }
                set
                {
                    this.aimUpLeftElbowHintPos = value;
                }
            }
            public Vector3 AimFwLeftElbowHintPos
            {
                get
                {
                    return this.aimFwLeftElbowHintPos;
                }
                set
                {
                    this.aimFwLeftElbowHintPos = value;
                }
            }
            public Vector3 AimDownLeftElbowHintPos
            {
                get
                {
                    return this.aimDownLeftElbowHintPos;
                }
                set
                {
                    this.aimDownLeftElbowHintPos = value;
                }
            }
            public Vector3 AimLeftLeftElbowHintPos
            {
                get
                {
                    return this.aimLeftLeftElbowHintPos;
                }
                set
                {
                    this.aimLeftLeftElbowHintPos = value;
                }
            }
            public Vector3 AimRightLeftElbowHintPos
            {
                get
                {
                    return this.aimRightLeftElbowHintPos;
                }
                set
                {
                    this.aimRightLeftElbowHintPos = value;
                }
            }
            public Vector2 LookAngleHV
            {
                get
                {
                    return this.lookAngleHV;
                }
                set
                {
                    this.lookAngleHV = value;
                }
            }
            /// <summary>
            /// Default used by the copy constructor when it is given null: SIGHT, with identity
            /// rotations and zero positions.
            /// </summary>
            private AimPositionFixer()
            {
                this.AimType = AimType.SIGHT;
                this.AimUpRot = Quaternion.identity;
                this.AimFwRot = Quaternion.identity;
                this.AimDownRot = Quaternion.identity;
                this.AimLeftRot = Quaternion.identity;
                this.AimRightRot = Quaternion.identity;
            }
            public AimPositionFixer(AimType _aimType)
            {
                this.AimType = _aimType;
                this.AimUpRot = Quaternion.identity;
                this.AimFwRot = Quaternion.identity;
                this.AimDownRot = Quaternion.identity;
                this.AimLeftRot = Quaternion.identity;
                this.AimRightRot = Quaternion.identity;
            }
            /// <summary>
            /// The aim type is set here because CopyFrom copies the pose values but leaves AimType
            /// as it is. A null source logs a message and yields a SIGHT fixer with identity
            /// rotations.
            /// </summary>
            public AimPositionFixer(XmlSerializeDeserialize.AimPositionFixer _aimPosFixer)
            {
                if (_aimPosFixer == null)
                {
                    Debug.Log("Aim Pos fixer is null...");
                    _aimPosFixer = new XmlSerializeDeserialize.AimPositionFixer();
                }
                this.aimType = _aimPosFixer.aimType;
                this.CopyFrom(_aimPosFixer);
            }
            /// <summary>
            /// Post-multiplies each of the five directional rotations by q, so q is applied in each
            /// rotation's own local frame. Positions, elbow hints and the look angle stay as they
            /// are.
            /// </summary>
            public void MultRotations(Quaternion q)
            {
                this.AimUpRot *= q;
                this.AimFwRot *= q;
                this.AimDownRot *= q;
                this.AimLeftRot *= q;
                this.AimRightRot *= q;
            }
            /// <summary>
            /// Moves this fixer part of the way toward the target: positions and hints by
            /// Vector3.Lerp, rotations by Quaternion.Slerp, and the look angle by Vector2.Lerp, all
            /// clamping the factor to 0..1. For example, with a factor of 0.25 a position of
            /// (0,0,0) toward (4,0,0) becomes (1,0,0). A null target leaves the fixer unchanged.
            /// </summary>
            public void Lerp01(XmlSerializeDeserialize.AimPositionFixer to, float lerp01)
            {
                if (to == null)
                {
                    return;
                }
                this.AimUpPos = Vector3.Lerp(this.AimUpPos, to.AimUpPos, lerp01);
                this.AimFwPos = Vector3.Lerp(this.AimFwPos, to.AimFwPos, lerp01);
                this.AimDownPos = Vector3.Lerp(this.AimDownPos, to.AimDownPos, lerp01);
                this.AimLeftPos = Vector3.Lerp(this.AimLeftPos, to.AimLeftPos, lerp01);
                this.AimRightPos = Vector3.Lerp(this.AimRightPos, to.AimRightPos, lerp01);
                this.AimUpRot = Quaternion.Slerp(this.AimUpRot, to.AimUpRot, lerp01);
                this.AimFwRot = Quaternion.Slerp(this.AimFwRot, to.AimFwRot, lerp01);
                this.AimDownRot = Quaternion.Slerp(this.AimDownRot, to.AimDownRot, lerp01);
                this.AimLeftRot = Quaternion.Slerp(this.AimLeftRot, to.AimLeftRot, lerp01);
                this.AimRightRot = Quaternion.Slerp(this.AimRightRot, to.AimRightRot, lerp01);
                this.AimUpRightElbowHintPos = Vector3.Lerp(this.AimUpRightElbowHintPos, to.AimUpRightElbowHintPos, lerp01);
                this.AimFwRightElbowHintPos = Vector3.Lerp(this.AimFwRightElbowHintPos, to.AimFwRightElbowHintPos, lerp01);
                this.AimDownRightElbowHintPos = Vector3.Lerp(this.AimDownRightElbowHintPos, to.AimDownRightElbowHintPos, lerp01);
                this.AimLeftRightElbowHintPos = Vector3.Lerp(this.AimLeftRightElbowHintPos, to.AimLeftRightElbowHintPos, lerp01);
                this.AimRightRightElbowHintPos = Vector3.Lerp(this.AimRightRightElbowHintPos, to.AimRightRightElbowHintPos, lerp01);
                this.AimUpLeftElbowHintPos = Vector3.Lerp(this.AimUpLeftElbowHintPos, to.AimUpLeftElbowHintPos, lerp01);
                this.AimFwLeftElbowHintPos = Vector3.Lerp(this.AimFwLeftElbowHintPos, to.AimFwLeftElbowHintPos, lerp01);
                this.AimDownLeftElbowHintPos = Vector3.Lerp(this.AimDownLeftElbowHintPos, to.AimDownLeftElbowHintPos, lerp01);
                this.AimLeftLeftElbowHintPos = Vector3.Lerp(this.AimLeftLeftElbowHintPos, to.AimLeftLeftElbowHintPos, lerp01);
                this.AimRightLeftElbowHintPos = Vector3.Lerp(this.AimRightLeftElbowHintPos, to.AimRightLeftElbowHintPos, lerp01);
                this.LookAngleHV = Vector2.Lerp(this.LookAngleHV, to.LookAngleHV, lerp01);
            }
            /// <summary>
            /// Copies every directional pose, elbow hint, the look angle and AimFixersPos from
            /// another fixer, but not AimType. This throws if the argument is null.
            /// </summary>
            public void CopyFrom(XmlSerializeDeserialize.AimPositionFixer _aimPosFixer)
            {
                this.AimFixersPos = _aimPosFixer.AimFixersPos;
                this.AimUpPos = _aimPosFixer.AimUpPos;
                this.AimFwPos = _aimPosFixer.AimFwPos;
                this.AimDownPos = _aimPosFixer.AimDownPos;
                this.AimLeftPos = _aimPosFixer.AimLeftPos;
                this.AimRightPos = _aimPosFixer.AimRightPos;
                this.AimUpRot = _aimPosFixer.AimUpRot;
                this.AimFwRot = _aimPosFixer.AimFwRot;
                this.AimDownRot = _aimPosFixer.AimDownRot;
                this.AimLeftRot = _aimPosFixer.AimLeftRot;
                this.AimRightRot = _aimPosFixer.AimRightRot;
                this.AimUpRightElbowHintPos = _aimPosFixer.AimUpRightElbowHintPos;
                this.AimFwRightElbowHintPos = _aimPosFixer.AimFwRightElbowHintPos;
                this.AimDownRightElbowHintPos = _aimPosFixer.AimDownRightElbowHintPos;
                this.AimLeftRightElbowHintPos = _aimPosFixer.AimLeftRightElbowHintPos;
                this.AimRightRightElbowHintPos = _aimPosFixer.AimRightRightElbowHintPos;
                this.AimUpLeftElbowHintPos = _aimPosFixer.AimUpLeftElbowHintPos;
                this.AimFwLeftElbowHintPos = _aimPosFixer.AimFwLeftElbowHintPos;
                this.AimDownLeftElbowHintPos = _aimPosFixer.AimDownLeftElbowHintPos;
                this.AimRightLeftElbowHintPos = _aimPosFixer.AimRightLeftElbowHintPos;
                this.AimLeftLeftElbowHintPos = _aimPosFixer.AimLeftLeftElbowHintPos;
                this.LookAngleHV = _aimPosFixer.LookAngleHV;
            }
            /// <summary>
            /// Reads the current local transforms of the rig's fixer objects into this fixer,
            /// leaving AimType untouched. The look angles come from the x and y of the LookAngleHV
            /// transform's local position. Any missing transform in the bone set makes this throw
            /// partway through.
            /// </summary>
            public void CopyFrom(RangedWeaponCharacterBones _rWeaponCharBones)
            {
                this.AimUpRightElbowHintPos = _rWeaponCharBones.RightElbowHintFixerUp.localPosition;
                this.AimFwRightElbowHintPos = _rWeaponCharBones.RightElbowHintFixerFw.localPosition;
                this.AimDownRightElbowHintPos = _rWeaponCharBones.RightElbowHintFixerDown.localPosition;
                this.AimLeftRightElbowHintPos = _rWeaponCharBones.RightElbowHintFixerLeft.localPosition;
                this.AimRightRightElbowHintPos = _rWeaponCharBones.RightElbowHintFixerRight.localPosition;
                this.AimUpLeftElbowHintPos = _rWeaponCharBones.LeftElbowHintFixerUp.localPosition;
                this.AimFwLeftElbowHintPos = _rWeaponCharBones.LeftElbowHintFixerFw.localPosition;
                this.AimDownLeftElbowHintPos = _rWeaponCharBones.LeftElbowHintFixerDown.localPosition;
                this.AimLeftLeftElbowHintPos = _rWeaponCharBones.LeftElbowHintFixerLeft.localPosition;
                this.AimRightLeftElbowHintPos = _rWeaponCharBones.LeftElbowHintFixerRight.localPosition;
                this.AimUpPos = _rWeaponCharBones.AimFixerUp.localPosition;
                this.AimUpRot = _rWeaponCharBones.AimFixerUp.localRotation;
                this.AimFwPos = _rWeaponCharBones.AimFixerFw.localPosition;
                this.AimFwRot = _rWeaponCharBones.AimFixerFw.localRotation;
                this.AimDownPos = _rWeaponCharBones.AimFixerDown.localPosition;
                this.AimDownRot = _rWeaponCharBones.AimFixerDown.localRotation;
                this.AimLeftPos = _rWeaponCharBones.AimFixerLeft.localPosition;
                this.AimLeftRot = _rWeaponCharBones.AimFixerLeft.localRotation;
                this.AimRightPos = _rWeaponCharBones.AimFixerRight.localPosition;
                this.AimRightRot = _rWeaponCharBones.AimFixerRight.localRotation;
                this.LookAngleHV = new Vector2(_rWeaponCharBones.LookAngleHV.localPosition.x, _rWeaponCharBones.LookAngleHV.localPosition.y);
            }
        }
        /// <summary>
        /// Root of level_data.xml. Neither list is initialized, so both are null unless the file
        /// provides them, and the methods that loop over them would then throw.
        /// </summary>
        [Serializable]
        public class LevelObjectDB
        {
            public List<XmlSerializeDeserialize.LevelObjectPositionForOneLevel> levelPositions;
            public List <XmlSerializeDeserialize.MissionData> missionDatas;
        }

        /// <summary>
        /// The object poses saved for one level, keyed by positionDataCode. That code is the only
        /// field the lookup and save methods compare.
        /// </summary>
        [Serializable]
        public class LevelObjectPositionForOneLevel
        {
            [SerializeField]
            public int positionDataCode;
            [SerializeField]
            public List <LevelObjectPosition> objectPositions;
        }

        /// <summary>
        /// A single object's saved pose, identified by levelObjectId, with a world-agnostic Vector3
        /// position and Quaternion rotation as stored in the file.
        /// </summary>
        [Serializable]
        public class LevelObjectPosition
        {
            [SerializeField]
            public int levelObjectId;
            [SerializeField]
            public Vector3 objectPos;
            [SerializeField]
            public Quaternion objectRot;
        }

        /// <summary>
        /// One campaign's saved state, keyed by campaignDataCode. Records created in code have 16
        /// progress slots, while records loaded from file have whatever length the file holds.
        /// saveDate is stored as culture-formatted text.
        /// </summary>
        [Serializable]
        public class MissionData
        {
            [SerializeField]
            public int campaignDataCode;
            [SerializeField]
            public int[] missionProgress;
            [SerializeField]
            public string playerSavePosition;
            [SerializeField]
            public string saveDate;
        }
    }
}
