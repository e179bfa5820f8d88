using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the player's one local save file in Application.persistentDataPath. The file holds named
/// records, each holding named, typed fields. The live file is read from disk on first use and
/// written back whole on every save.
/// </summary>
public class SaveLoadManager
{
    /// <summary>
    /// The file name inside the persistent data folder.
    /// </summary>
    public const string kSaveFileName = "savedata.bin";

    /// <summary>
    /// Written at the head of the file, so a file of another layout is not read.
    /// </summary>
    private const int kFormatTag = 0x53415645;
    private const int kFormatVersion = 1;

    private static SaveLoadManager s_Instance;

    private SaveLoadFile mFile;

    public SaveLoadManager()
    {
    }

    public static SaveLoadManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SaveLoadManager();
            }
            return s_Instance;
        }
    }

    public string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, kSaveFileName); }
    }

    /// <summary>
    /// The one live local file. It is read from disk on the first call; with no file on disk it
    /// starts empty.
    /// </summary>
    public SaveLoadFile GetSaveLoadFile()
    {
        if (mFile == null)
        {
            mFile = new SaveLoadFile();

            string path = SaveFilePath;
            if (File.Exists(path))
            {
                mFile.FromBytes(File.ReadAllBytes(path));
            }
        }
        return mFile;
    }

    /// <summary>
    /// Empties the live file in place, so every holder of it sees the wipe, and writes the empty
    /// file to disk.
    /// </summary>
    public void ClearSave()
    {
        GetSaveLoadFile().Clear();
        WriteSaveFileToDisk();
    }

    /// <summary>
    /// Writes the live file to disk at once. A backup file, when given, is handed to the game's
    /// server as well.
    /// </summary>
    public void RequestSave(SaveLoadFile backupFile)
    {
        WriteSaveFileToDisk();

        if (backupFile != null)
        {
            DataManager.Instance.UploadSaveBackup(backupFile.ToBytes());
        }
    }

    public void WriteSaveFileToDisk()
    {
        SaveLoadFile file = GetSaveLoadFile();

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(SaveFilePath, file.ToBytes());
    }

    /// <summary>
    /// The kinds of value a field can hold. A field remembers the kind last written.
    /// </summary>
    private enum FieldKind
    {
        None = 0,
        Integer = 1,
        Boolean = 2,
        String = 3,
        Long = 4,
        Date = 5,
        Color = 6,
        Stream = 7
    }

    /// <summary>
    /// A set of named records. Records keep the order in which they were created.
    /// </summary>
    public class SaveLoadFile
    {
        private List<SaveLoadRecord> mRecords = new List<SaveLoadRecord>();
        private Dictionary<string, SaveLoadRecord> mRecordsByName = new Dictionary<string, SaveLoadRecord>();

        public SaveLoadFile()
        {
        }

        /// <summary>
        /// Returns null when the record is absent and create is false.
        /// </summary>
        public SaveLoadRecord GetSaveLoadRecord(string name, bool create)
        {
            SaveLoadRecord record;
            if (mRecordsByName.TryGetValue(name, out record))
            {
                return record;
            }

            if (!create)
            {
                return null;
            }

            record = new SaveLoadRecord(name);
            mRecords.Add(record);
            mRecordsByName.Add(name, record);
            return record;
        }

        public void Clear()
        {
            mRecords.Clear();
            mRecordsByName.Clear();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(kFormatTag);
                    writer.Write(kFormatVersion);
                    writer.Write(mRecords.Count);
                    for (int i = 0; i < mRecords.Count; ++i)
                    {
                        mRecords[i].Write(writer);
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Replaces the contents with the records read from the bytes. Bytes of another layout
        /// leave the file empty.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            Clear();

            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                if (reader.ReadInt32() != kFormatTag || reader.ReadInt32() != kFormatVersion)
                {
                    return;
                }

                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    SaveLoadRecord record = GetSaveLoadRecord(reader.ReadString(), true);
                    record.Read(reader);
                }
            }
        }
    }

    /// <summary>
    /// A set of named fields. Fields keep the order in which they were created.
    /// </summary>
    public class SaveLoadRecord
    {
        private string mName;
        private List<SaveLoadField> mFields = new List<SaveLoadField>();
        private Dictionary<string, SaveLoadField> mFieldsByName = new Dictionary<string, SaveLoadField>();

        public SaveLoadRecord(string name)
        {
            mName = name;
        }

        /// <summary>
        /// Returns null when the field is absent and create is false. A new field reads as the
        /// default of every kind until it is written.
        /// </summary>
        public SaveLoadField GetSaveLoadField(string name, bool create)
        {
            SaveLoadField field;
            if (mFieldsByName.TryGetValue(name, out field))
            {
                return field;
            }

            if (!create)
            {
                return null;
            }

            field = new SaveLoadField(name);
            mFields.Add(field);
            mFieldsByName.Add(name, field);
            return field;
        }

        public void RemoveSaveLoadField(string name)
        {
            SaveLoadField field;
            if (mFieldsByName.TryGetValue(name, out field))
            {
                mFieldsByName.Remove(name);
                mFields.Remove(field);
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(mName);
            writer.Write(mFields.Count);
            for (int i = 0; i < mFields.Count; ++i)
            {
                mFields[i].Write(writer);
            }
        }

        public void Read(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                SaveLoadField field = GetSaveLoadField(reader.ReadString(), true);
                field.Read(reader);
            }
        }
    }

    /// <summary>
    /// One named value: an int, bool, string, long, date, colour or a stream of bytes. Reading a
    /// kind other than the one written gives that kind's default.
    /// </summary>
    public class SaveLoadField
    {
        private static readonly byte[] kNoData = new byte[0];

        private string mName;
        private FieldKind mKind;
        private int mInteger;
        private bool mBoolean;
        private string mString = string.Empty;
        private long mLong;
        private DateTime mDate;
        private Color mColor;
        private byte[] mData = kNoData;

        public SaveLoadField(string name)
        {
            mName = name;
        }

        public int Integer
        {
            get { return mInteger; }
            set { Reset(FieldKind.Integer); mInteger = value; }
        }

        public bool Boolean
        {
            get { return mBoolean; }
            set { Reset(FieldKind.Boolean); mBoolean = value; }
        }

        public string String
        {
            get { return mString; }
            set { Reset(FieldKind.String); mString = value ?? string.Empty; }
        }

        public long Long
        {
            get { return mLong; }
            set { Reset(FieldKind.Long); mLong = value; }
        }

        public DateTime Date
        {
            get { return mDate; }
            set { Reset(FieldKind.Date); mDate = value; }
        }

        public Color Color
        {
            get { return mColor; }
            set { Reset(FieldKind.Color); mColor = value; }
        }

        /// <summary>
        /// Each call gives a new reader over its own copy of the bytes, so readers never share a
        /// position and may be disposed freely.
        /// </summary>
        public BinaryReader BeginStreamRead()
        {
            return new BinaryReader(new MemoryStream((byte[])mData.Clone(), false));
        }

        /// <summary>
        /// The bytes written reach the field only at EndStreamWrite.
        /// </summary>
        public BinaryWriter BeginStreamWrite()
        {
            return new BinaryWriter(new MemoryStream());
        }

        public void EndStreamWrite(BinaryWriter writer)
        {
            writer.Flush();
            byte[] data = ((MemoryStream)writer.BaseStream).ToArray();
            writer.Close();

            Reset(FieldKind.Stream);
            mData = data;
        }

        /// <summary>
        /// Clears every value, so only the kind about to be written keeps one.
        /// </summary>
        private void Reset(FieldKind kind)
        {
            mKind = kind;
            mInteger = 0;
            mBoolean = false;
            mString = string.Empty;
            mLong = 0;
            mDate = default(DateTime);
            mColor = default(Color);
            mData = kNoData;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(mName);
            writer.Write((byte)mKind);

            switch (mKind)
            {
            case FieldKind.Integer:
                writer.Write(mInteger);
                break;
            case FieldKind.Boolean:
                writer.Write(mBoolean);
                break;
            case FieldKind.String:
                writer.Write(mString);
                break;
            case FieldKind.Long:
                writer.Write(mLong);
                break;
            case FieldKind.Date:
                writer.Write(mDate.ToBinary());
                break;
            case FieldKind.Color:
                writer.Write(mColor.r);
                writer.Write(mColor.g);
                writer.Write(mColor.b);
                writer.Write(mColor.a);
                break;
            case FieldKind.Stream:
                writer.Write(mData.Length);
                writer.Write(mData);
                break;
            }
        }

        public void Read(BinaryReader reader)
        {
            FieldKind kind = (FieldKind)reader.ReadByte();
            Reset(kind);

            switch (kind)
            {
            case FieldKind.Integer:
                mInteger = reader.ReadInt32();
                break;
            case FieldKind.Boolean:
                mBoolean = reader.ReadBoolean();
                break;
            case FieldKind.String:
                mString = reader.ReadString();
                break;
            case FieldKind.Long:
                mLong = reader.ReadInt64();
                break;
            case FieldKind.Date:
                mDate = DateTime.FromBinary(reader.ReadInt64());
                break;
            case FieldKind.Color:
                mColor = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                break;
            case FieldKind.Stream:
                mData = reader.ReadBytes(reader.ReadInt32());
                break;
            }
        }
    }
}
