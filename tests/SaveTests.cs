/*
 * Checks the save-file layer on its own: each field kind written to a record reads back the same,
 * ClearSave empties the file in place and on disk, and BladePartId compares by value. A new
 * SaveLoadManager reads the file from disk, which is how these tests tell what was written from
 * what is only held in memory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The save file and the part ids that the save and the blade data rest on.
/// </summary>
[Collection("game")]
public class SaveTests
{
    /// <summary>
    /// The shared game fixture; its running game's save manager also writes the file these tests
    /// read.
    /// </summary>
    readonly StartedGame mGame;

    public SaveTests(StartedGame game)
    {
        mGame = game;
    }

    [Fact]
    public void SaveFileRoundTripsEveryFieldKind()
    {
        DateTime when = new DateTime(2026, 12, 14, 10, 30, 0);
        // true creates a record or field if it is missing; false, used when reading back, returns
        // null for a missing field.
        SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("TestKinds", true);
        record.GetSaveLoadField("Int", true).Integer = -42;
        record.GetSaveLoadField("Bool", true).Boolean = true;
        record.GetSaveLoadField("String", true).String = "Valkyrie";
        record.GetSaveLoadField("Long", true).Long = 1L << 40;
        record.GetSaveLoadField("Date", true).Date = when;
        record.GetSaveLoadField("Color", true).Color = new Color(0.25f, 0.5f, 0.75f, 1f);
        // Created but never set; it reads back as integer 0.
        record.GetSaveLoadField("Unwritten", true);
        SaveLoadManager.SaveLoadField stream = record.GetSaveLoadField("Stream", true);
        // Stream fields are written through a BinaryWriter and stored when EndStreamWrite is
        // called.
        BinaryWriter writer = stream.BeginStreamWrite();
        writer.Write(7);
        writer.Write("spin");
        stream.EndStreamWrite(writer);
        // Writes the file to disk, so a fresh manager can read it.
        SaveLoadManager.Instance.RequestSave(null);

        // A new manager loads the file from disk, so each value below has made the round trip.
        SaveLoadManager.SaveLoadRecord loaded = new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("TestKinds", false);
        Assert.Equal(-42, loaded.GetSaveLoadField("Int", false).Integer);
        Assert.True(loaded.GetSaveLoadField("Bool", false).Boolean);
        Assert.Equal("Valkyrie", loaded.GetSaveLoadField("String", false).String);
        Assert.Equal(1L << 40, loaded.GetSaveLoadField("Long", false).Long);
        Assert.Equal(when, loaded.GetSaveLoadField("Date", false).Date);
        Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), loaded.GetSaveLoadField("Color", false).Color);
        Assert.Equal(0, loaded.GetSaveLoadField("Unwritten", false).Integer);
        Assert.Null(loaded.GetSaveLoadField("Missing", false));
        // Read twice, to show each BeginStreamRead starts again from the first byte.
        for (int i = 0; i < 2; i++)
        {
            using (BinaryReader reader = loaded.GetSaveLoadField("Stream", false).BeginStreamRead())
            {
                Assert.Equal(7, reader.ReadInt32());
                Assert.Equal("spin", reader.ReadString());
            }
        }
    }

    [Fact]
    public void ClearSaveEmptiesTheSameFileInPlace()
    {
        SaveLoadManager manager = new SaveLoadManager();
        SaveLoadManager.SaveLoadFile file = manager.GetSaveLoadFile();
        Assert.NotNull(file.GetSaveLoadRecord("Header", false));
        // The manager's own file object is emptied in place and the file on disk is cleared as
        // well.
        manager.ClearSave();
        Assert.Same(file, manager.GetSaveLoadFile());
        Assert.Null(file.GetSaveLoadRecord("Header", false));
        Assert.Null(new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("Header", false));
        // The game's own file is untouched in memory; saving it puts it back on disk.
        PlayerSaveDataManager.Instance.SavePlayerData();
        Assert.NotNull(new SaveLoadManager().GetSaveLoadFile().GetSaveLoadRecord("Header", false));
    }

    [Fact]
    public void PartIdsAreEqualByNameVariantAndType()
    {
        BladePartId valkyrie = new BladePartId("Valkyrie", 0, BladeManager.BladePartType.TOP);
        Assert.True(valkyrie == new BladePartId("Valkyrie", 0, BladeManager.BladePartType.TOP));
        Assert.Equal(valkyrie.GetHashCode(), new BladePartId("Valkyrie", 0, BladeManager.BladePartType.TOP).GetHashCode());
        Assert.True(valkyrie != new BladePartId("Valkyrie", 1, BladeManager.BladePartType.TOP));
        Assert.True(valkyrie != new BladePartId("Valkyrie", 0, BladeManager.BladePartType.MIDDLE));
        Assert.False(valkyrie.Equals(new BladePartId("Spriggan", 0, BladeManager.BladePartType.TOP)));
        // BladePartId is a value type: changing the copy's VariantId leaves the original at 0.
        BladePartId copy = valkyrie;
        copy.VariantId = 1;
        Assert.Equal(0, valkyrie.VariantId);
    }
}
