/*
 * The wire primitives of the Snapshot messages: base-128 varints, tags (field number << 3 | wire
 * type), length-delimited UTF-8 strings and bytes, field skipping, and Message, the timestamp with
 * its UTC offset that Snapshot and each trail's segment carry.
 */
using System.IO;
using System.Text;

namespace Serialization
{
    /// <summary>
    /// The three low bits of a tag. Values 6 and 7 are not listed and make SkipField throw
    /// InvalidDataException.
    /// </summary>
    internal enum WireType
    {
        Varint = 0,
        Fixed64 = 1,
        LengthDelimited = 2,
        StartGroup = 3,
        EndGroup = 4,
        Fixed32 = 5
    }

    internal struct FieldTag
    {
        public uint FieldNumber;
        public WireType WireType;
    }

    internal static class CodedIo
    {
        /// <summary>
        /// Turns the -1 that marks the end of the stream into EndOfStreamException, so truncated
        /// input fails instead of being read as a byte.
        /// </summary>
        private static byte ReadByte(Stream s)
        {
            int b = s.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        /// <summary>The first byte of the tag has already been read by the caller.</summary>
        public static FieldTag ReadTag(byte firstByte, Stream s)
        {
            // The low seven bits come from the given byte, and any continuation bytes follow above
            // them. Example: field 16, varint, is 128, written as 0x80 0x01; 0x80 gives 0, the
            // next byte gives 1<<7 = 128, and 128>>3 = 16 with wire type 0.
            ulong value = firstByte & 0x7Fu;
            if ((firstByte & 0x80) != 0) value |= ReadUInt64(s) << 7;
            return new FieldTag { FieldNumber = (uint)(value >> 3), WireType = (WireType)(value & 7) };
        }

        public static void SkipField(Stream s, FieldTag tag)
        {
            switch (tag.WireType)
            {
                case WireType.Varint: ReadUInt64(s); break;
                case WireType.Fixed64: s.ReadExactly(new byte[8]); break;
                case WireType.LengthDelimited: s.ReadExactly(new byte[ReadUInt32(s)]); break;
                case WireType.Fixed32: s.ReadExactly(new byte[4]); break;
                case WireType.StartGroup:
                    // Skips every field up to the matching EndGroup; nested groups recurse through
                    // SkipField.
                    for (FieldTag inner; (inner = ReadTag(ReadByte(s), s)).WireType != WireType.EndGroup;) SkipField(s, inner);
                    break;
                default: throw new InvalidDataException();
            }
        }

        public static ulong ReadUInt64(Stream s)
        {
            ulong value = 0;
            // Shifts 0, 7 and so on up to 63 allow at most ten bytes; an eleventh continuation
            // throws. Example: 0xAC 0x02 gives 0x2C | 2<<7 = 300.
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = ReadByte(s);
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
            throw new InvalidDataException();
        }

        public static uint ReadUInt32(Stream s) { return (uint)ReadUInt64(s); }

        /// <summary>
        /// Keeps the low 32 bits, so a ten-byte sign-extended -1 reads back as -1.
        /// </summary>
        public static int ReadInt32(Stream s) { return (int)ReadUInt64(s); }

        public static bool ReadBool(Stream s) { return ReadUInt64(s) != 0; }

        public static string ReadString(Stream s)
        {
            var bytes = new byte[ReadUInt32(s)];
            s.ReadExactly(bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        public static void WriteUInt64(Stream s, ulong value)
        {
            // Emits seven bits at a time, low first, with the high bit set on every byte but the
            // last. Example: 300 gives 0xAC then 0x02.
            for (; value > 0x7F; value >>= 7) s.WriteByte((byte)(value | 0x80));
            s.WriteByte((byte)value);
        }

        public static void WriteUInt32(Stream s, uint value) { WriteUInt64(s, value); }

        /// <summary>Negative values are sign-extended to ten bytes, as int32 fields are on the wire.</summary>
        public static void WriteInt32(Stream s, int value) { WriteUInt64(s, (ulong)(long)value); }

        /// <summary>
        /// One byte, 0 or 1, which is also a valid one-byte varint for ReadBool.
        /// </summary>
        public static void WriteBool(Stream s, bool value) { s.WriteByte(value ? (byte)1 : (byte)0); }

        public static void WriteBytes(Stream s, byte[] bytes)
        {
            // The length prefix comes before the raw bytes, which is the layout ReadString and
            // SkipField expect.
            WriteUInt32(s, (uint)bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }
    }

    internal class Message
    {
        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public ulong Timestamp { get; set; }

        /// <summary>Offset from UTC, in seconds.</summary>
        public int UtcOffset { get; set; }

        public static Message ParseDelimited(Stream s)
        {
            var message = new Message();
            MergeDelimited(s, message);
            return message;
        }

        public static void MergeDelimited(Stream s, Message message)
        {
            // The body ends a prefixed length past the current position, so the stream must
            // support Position.
            long end = CodedIo.ReadUInt32(s) + s.Position;
            while (s.Position < end)
            {
                int key = s.ReadByte();
                // Key 8 is field 1 and key 16 is field 2, both varints. Multi-byte tags start with
                // a byte that has the high bit set, so they never match these and go to SkipField.
                // Fields that are absent keep their earlier values.
                if (key == 8) message.Timestamp = CodedIo.ReadUInt64(s);
                else if (key == 16) message.UtcOffset = CodedIo.ReadInt32(s);
                else if (key < 0) throw new EndOfStreamException();
                else CodedIo.SkipField(s, CodedIo.ReadTag((byte)key, s));
            }
        }

        public static void WriteTo(Stream s, Message message)
        {
            // Writes both fields even when they are zero, and writes no length prefix, while
            // ParseDelimited expects one before the fields.
            s.WriteByte(8);
            CodedIo.WriteUInt64(s, message.Timestamp);
            s.WriteByte(16);
            CodedIo.WriteInt32(s, message.UtcOffset);
        }
    }
}
