/*
 * Holds a player's public profile and converts it to and from a compact binary record carried as
 * Base64 text. Save and Load define the layout field by field, little-endian. It holds two 16-bit
 * tumblers, a 32-bit suffix, 32-bit points, a region byte, a 32-bit icon, four colour bytes and an
 * invites flag, 22 bytes in all. SetBase64Data and GetBase64Data wrap those two methods.
 * BeymasterLevel is derived from the points and is never stored.
 */
using System.IO;
using System;
using UnityEngine;


public class ProfileInfo
{
    public short Tumbler1
    {
        get;
        set;
    }

    public short Tumbler2
    {
        get;
        set;
    }

    public int Suffix
    {
        get;
        set;
    }

    public int BeymasterPoints
    {
        get;
        set;
    }

    /// <summary>
    /// This is computed from BeymasterPoints on every read.
    /// </summary>
    public int BeymasterLevel
    {
        get
        {
            return BeymasterManager.Instance.GetLevel( BeymasterPoints );
        }
    }

    public ProfileRegion Region
    {
        get;
        set;
    }

    public int Icon
    {
        get;
        set;
    }

    public Color IconColor
    {
        get;
        set;
    }

    public bool AcceptsInvites
    {
        get;
        set;
    }

    public void
    SetBase64Data( string base64Data )
    {
        using ( var memStream = new MemoryStream( Convert.FromBase64String( base64Data ) ) )
        {
            using ( var binReader = new BinaryReader( memStream ) )
            {
                Load( binReader );
            }
        }
    }

    public string
    BuildUserName()
    {
    // Tumbler2 fills the upper 16 bits. Tumbler1 = 3, Tumbler2 = 1 and Suffix = 42 give
    // "65539#42".
    return( Tumbler1 | Tumbler2 << 16 ).ToString() + '#' + Suffix;
    }
    
    public string
    GetReadableName( bool includeSuffix = true )
    {
        string first = NameGeneratorUtility.GetFirstName( Tumbler1 );
        string second = NameGeneratorUtility.GetSecondName( Tumbler2 );
        if ( includeSuffix )
        {
            return first + second + Suffix;
        }
        else
        {
            return first + second;
        }
    }

    public void
    Load( BinaryReader reader )
    {
        Tumbler1 = reader.ReadInt16();
        Tumbler2 = reader.ReadInt16();
        Suffix = reader.ReadInt32();
        BeymasterPoints = reader.ReadInt32();
        Region = (ProfileRegion) reader.ReadByte();
        Icon = reader.ReadInt32();
        byte r = reader.ReadByte();
        byte g = reader.ReadByte();
        byte b = reader.ReadByte();
        byte a = reader.ReadByte();
        IconColor = new Color( r / 255f, g / 255f, b / 255f, a / 255f );
        // The invites flag is optional, so a 21-byte record without it leaves AcceptsInvites
        // unchanged.
        if ( reader.BaseStream.Position < reader.BaseStream.Length )
        {
            AcceptsInvites = reader.ReadBoolean();
        }
    }

    public void
    Save( BinaryWriter writer )
    {
        writer.Write( Tumbler1 );
        writer.Write( Tumbler2 );
        writer.Write( Suffix );
    writer.Write( BeymasterPoints );
        writer.Write( (byte) Region );
        writer.Write( Icon );
        // Channels are scaled to 0–255 and truncated, so 0.999 is written as 254. Load divides by
        // 255 to restore the range.
        writer.Write( (byte) (IconColor.r * 255f) );
        writer.Write( (byte) (IconColor.g * 255f) );
        writer.Write( (byte) (IconColor.b * 255f) );
        writer.Write( (byte) (IconColor.a * 255f) );
        writer.Write( AcceptsInvites );
    }

    public string
    GetBase64Data()
    {
        // 22 is exactly the number of bytes Save writes. ToArray still works below, even though
        // disposing the writer closes the stream.
        using ( var memStream = new MemoryStream( 22 ) )
        {
            using ( var binWriter = new BinaryWriter( memStream ) )
            {
                Save( binWriter );
            }

            return Convert.ToBase64String( memStream.ToArray() );
        }
    }
}
