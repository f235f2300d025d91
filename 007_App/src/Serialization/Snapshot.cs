/*
 * Reads and writes a tree of recording data in a protocol-buffer-style binary format. A Snapshot
 * holds a start and an end Message stamp, a list of Trail records and up to two DeviceInfo
 * records; each Trail holds a SegmentInfo and a list of Event records, and positions, metrics and
 * tags sit below those. Every class uses the same pattern: the From* factories create an empty
 * instance and call one of three Merge* loops, which read one key byte at a time and send it to a
 * field, while WriteTo emits keys and values in field order and wraps each nested record in a
 * length prefix. The three loops differ only in where they stop: at end of stream, at a length
 * read from the stream, or at a length the caller supplies. Nested records are read only through
 * their delimited loop, so a child's bytes must begin with its own length, which is exactly what
 * the parent's WriteTo produces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Serialization.Records;
using Windows.Devices.Geolocation;

namespace Serialization
{
    /// <summary>
    /// Root record. Started must be set before writing. Every other member may be null and is then
    /// left out of the output. After any read, Trails is an empty list rather than null when the
    /// input has no trail entries.
    /// </summary>
    internal class Snapshot
    {
        /// <summary>
        /// Start stamp under key byte 10, which is field 1 with the length-delimited wire type (1
        /// &lt;&lt; 3 | 2). WriteTo throws ArgumentNullException when this is null, so an instance
        /// that will be serialized needs it; CreateSnapshot sets it.
        /// </summary>
        private Message started;

        /// <summary>
        /// End stamp under key 18 (field 2). It is optional and written only when non-null. If the
        /// input holds it more than once, later copies merge into the first.
        /// </summary>
        private Message ended;

        /// <summary>
        /// Repeated field under key 26 (field 3). Every occurrence in the input appends one Trail,
        /// so the list order matches the stream order and duplicates are kept.
        /// </summary>
        private List<Trail> trails;

        /// <summary>
        /// Primary device record under key 34 (field 4). It has the same type as backupDevice; only
        /// the key byte tells the two apart on the wire.
        /// </summary>
        private DeviceInfo device;

        /// <summary>
        /// Second device record under key 42 (field 5). It is read and written exactly like device
        /// but stored separately.
        /// </summary>
        private DeviceInfo backupDevice;

        public Message Started
        {
            get { return this.started; }
            set { this.started = value; }
        }

        public Message Ended
        {
            get { return this.ended; }
            set { this.ended = value; }
        }

        public List<Trail> Trails
        {
            get { return this.trails; }
            set { this.trails = value; }
        }

        public DeviceInfo Device
        {
            get { return this.device; }
            set { this.device = value; }
        }

        public DeviceInfo BackupDevice
        {
            get { return this.backupDevice; }
            set { this.backupDevice = value; }
        }

        /// <summary>
        /// Parses the rest of s into a new Snapshot. MergeFrom stops only at end of stream, so
        /// nothing may follow this record in s. Use FromDelimitedStream or FromLimitedStream when
        /// more data comes after it.
        /// </summary>
        public static Snapshot FromStream(Stream s)
        {
            Snapshot message = new Snapshot();
            MergeFrom(s, message);
            return message;
        }

        /// <summary>
        /// Expects a length prefix first, in the layout WriteDelimitedTo produces. It stops after
        /// exactly that many bytes and leaves s at the next record. s must support Position.
        /// </summary>
        public static Snapshot FromDelimitedStream(Stream s)
        {
            Snapshot message = new Snapshot();
            MergeFromDelimited(s, message);
            return message;
        }

        /// <summary>
        /// Reads exactly length bytes from the current position. Use it when the caller already
        /// knows the record size and the stream holds no prefix. s is left just after the record.
        /// </summary>
        public static Snapshot FromLimitedStream(Stream s, int length)
        {
            Snapshot message = new Snapshot();
            MergeFromLimited(s, length, message);
            return message;
        }

        /// <summary>
        /// Wraps bytes in a MemoryStream so the end of the array marks the end of the record. An
        /// empty array yields a Snapshot whose only content is an empty Trails list.
        /// </summary>
        public static Snapshot FromBytes(byte[] bytes)
        {
            Snapshot message = new Snapshot();
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                MergeFrom(ms, message);
            }

            return message;
        }

        /// <summary>
        /// Merges bytes into an existing instance instead of a new one. Start and end stamps and
        /// device records merge into the instances already present, and each trail found is
        /// appended after the trails already in the list.
        /// </summary>
        public static Snapshot MergeFromBytes(byte[] bytes, Snapshot message)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                MergeFrom(ms, message);
            }

            return message;
        }

        /// <summary>
        /// Core reader for undelimited input. Each pass reads one key byte. End of stream at a key
        /// boundary ends the record, a known key reads its field, and any other byte is completed
        /// as a full tag and skipped. Returns the same instance it was given, so callers can chain
        /// it.
        /// </summary>
        public static Snapshot MergeFrom(Stream s, Snapshot message)
        {
            // Makes sure the appends below have a list. An instance that already holds trails
            // keeps them and has new ones added after them.
            if (message.Trails == null)
            {
                message.Trails = new List<Trail>();
            }

            while (true)
            {
                // ReadByte returns -1 only at end of stream, and here that is the normal way out.
                // An end inside a field's value is left to the nested readers to report.
                int key = s.ReadByte();
                if (key == -1)
                {
                    break;
                }

                // Every field this record knows has a number below 16, so its key fits in one byte
                // and a single-byte match is enough. The bytes 10, 18, 26, 34 and 42 are fields 1
                // to 5, all length-delimited (field << 3 | 2).
                switch (key)
                {
                    case 10:
                        // A second occurrence of the start stamp merges into the first instead of
                        // replacing it. The end stamp and the device records below follow the same
                        // rule.
                        if (message.Started == null)
                        {
                            message.Started = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Started);
                        }

                        continue;
                    case 18:
                        if (message.Ended == null)
                        {
                            message.Ended = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Ended);
                        }

                        continue;
                    case 26:
                        // The list cannot be null here, because the start of the method guarantees
                        // it exists.
                        message.Trails.Add(Trail.FromDelimitedStream(s));
                        continue;
                    case 34:
                        if (message.Device == null)
                        {
                            message.Device = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.Device);
                        }

                        continue;
                    case 42:
                        if (message.BackupDevice == null)
                        {
                            message.BackupDevice = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.BackupDevice);
                        }

                        continue;
                }

                // Reached for any byte not matched above, including the first byte of a multi-byte
                // key. ReadTag gets that byte back together with the stream so it can finish
                // reading the key and split it into a field number and a wire type.
                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                uint fieldNumber = tag.FieldNumber;
                // Field number 0 is not valid in this format. A key that decodes to it means the
                // bytes are not a well-formed record, and reading stops with InvalidDataException.
                if (fieldNumber == 0)
                {
                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                }

                // Unknown fields are consumed and discarded, so input written with extra fields
                // still parses. The discarded data is not kept and will not appear if the record
                // is written again.
                CodedIo.SkipField(s, tag);
            }

            return message;
        }

        /// <summary>
        /// Reader for a record that begins with its own length. It computes the absolute end
        /// position once and loops until Position reaches it. Nested readers consume their own
        /// prefixed bytes and move Position forward, so they are checked against the same boundary.
        /// </summary>
        public static Snapshot MergeFromDelimited(Stream s, Snapshot message)
        {
            if (message.Trails == null)
            {
                message.Trails = new List<Trail>();
            }

            // The prefix is read into a long and becomes an absolute end once the position just
            // after it is added. Example: at Position 40, a one-byte prefix of 12 leaves Position
            // at 41, so the record ends at 53.
            long length = CodedIo.ReadUInt32(s);
            length += s.Position;
            while (true)
            {
                // Landing exactly on the end finishes the record. Landing beyond it means a
                // field's value ran across the boundary, and reading stops with
                // InvalidOperationException instead of carrying on into the next record's bytes.
                if (s.Position >= length)
                {
                    if (s.Position == length)
                    {
                        break;
                    }
                    else
                    {
                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                    }
                }

                int key = s.ReadByte();
                // Unlike MergeFrom, end of stream is an error here, because the prefix promised
                // more bytes than the stream holds.
                if (key == -1)
                {
                    throw new EndOfStreamException();
                }

                switch (key)
                {
                    case 10:
                        if (message.Started == null)
                        {
                            message.Started = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Started);
                        }

                        continue;
                    case 18:
                        if (message.Ended == null)
                        {
                            message.Ended = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Ended);
                        }

                        continue;
                    case 26:
                        // Each trail carries its own length prefix. Trail.FromDelimitedStream
                        // stops at the trail's end and returns with Position at this record's next
                        // key.
                        message.Trails.Add(Trail.FromDelimitedStream(s));
                        continue;
                    case 34:
                        if (message.Device == null)
                        {
                            message.Device = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.Device);
                        }

                        continue;
                    case 42:
                        if (message.BackupDevice == null)
                        {
                            message.BackupDevice = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.BackupDevice);
                        }

                        continue;
                }

                // Unknown and multi-byte keys are completed and skipped. Skipping moves Position,
                // and the boundary check at the top of the loop catches a skipped value that runs
                // past the record's end.
                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                uint fieldNumber = tag.FieldNumber;
                if (fieldNumber == 0)
                {
                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                }

                CodedIo.SkipField(s, tag);
            }

            return message;
        }

        /// <summary>
        /// Same loop as MergeFromDelimited, but the byte count comes from the caller and no prefix
        /// is read. A length of 0 returns at once with only Trails initialised.
        /// </summary>
        public static Snapshot MergeFromLimited(Stream s, int length, Snapshot message)
        {
            if (message.Trails == null)
            {
                message.Trails = new List<Trail>();
            }

            // Example: Position 100 and length 25 give finalPosition 125. A field whose value ends
            // at 127 trips the read-past-end check on the next pass.
            long finalPosition = s.Position + length;
            while (true)
            {
                if (s.Position >= finalPosition)
                {
                    if (s.Position == finalPosition)
                    {
                        break;
                    }
                    else
                    {
                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                    }
                }

                // End of stream before finalPosition means the caller's length was larger than the
                // data actually available.
                int key = s.ReadByte();
                if (key == -1)
                {
                    throw new EndOfStreamException();
                }

                switch (key)
                {
                    case 10:
                        if (message.Started == null)
                        {
                            message.Started = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Started);
                        }

                        continue;
                    case 18:
                        if (message.Ended == null)
                        {
                            message.Ended = Message.ParseDelimited(s);
                        }
                        else
                        {
                            Message.MergeDelimited(s, message.Ended);
                        }

                        continue;
                    case 26:
                        message.Trails.Add(Trail.FromDelimitedStream(s));
                        continue;
                    case 34:
                        if (message.Device == null)
                        {
                            message.Device = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.Device);
                        }

                        continue;
                    case 42:
                        if (message.BackupDevice == null)
                        {
                            message.BackupDevice = DeviceInfo.FromDelimitedStream(s);
                        }
                        else
                        {
                            DeviceInfo.MergeFromDelimited(s, message.BackupDevice);
                        }

                        continue;
                }

                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                uint fieldNumber = tag.FieldNumber;
                if (fieldNumber == 0)
                {
                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                }

                CodedIo.SkipField(s, tag);
            }

            return message;
        }

        /// <summary>
        /// Writes fields in number order: the start stamp, the optional end stamp, each trail, then
        /// the two optional device records. Every nested record goes out as key byte, length, then
        /// body, which is the layout the delimited readers expect.
        /// </summary>
        public static void WriteTo(Stream s, Snapshot message)
        {
            // Checked before any byte is written, so a Snapshot without a start stamp leaves s
            // untouched.
            if (message.Started == null)
            {
                throw new ArgumentNullException(Utilities.ErrorMessages.StartedField, Utilities.ErrorMessages.RequiredFieldMissing);
            }

            s.WriteByte(10);
            // The nested body is first rendered into a scratch buffer. Its length must be written
            // before it and is not known until the body exists.
            using (MemoryStream ms = new MemoryStream())
            {
                Message.WriteTo(ms, message.Started);
                // MemoryStream.Length is a long. The casts to uint here and to int in the Write
                // call below assume a body well under 2 GB.
                uint length = (uint)ms.Length;
                CodedIo.WriteUInt32(s, length);
                s.Write(ms.ToArray(), 0, (int)length);
            }

            // Optional. When null, key 18 does not appear at all, and a reader leaves its own
            // Ended member as it was.
            if (message.Ended != null)
            {
                s.WriteByte(18);
                using (MemoryStream ms = new MemoryStream())
                {
                    Message.WriteTo(ms, message.Ended);
                    uint length = (uint)ms.Length;
                    CodedIo.WriteUInt32(s, length);
                    s.Write(ms.ToArray(), 0, (int)length);
                }
            }

            // A null Trails list writes no trail fields, the same output as an empty list. Each
            // element gets its own key and length, so there is exactly one entry per trail.
            if (message.Trails != null)
            {
                foreach (Trail element in message.Trails)
                {
                    s.WriteByte(26);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        Trail.WriteTo(ms, element);
                        uint length = (uint)ms.Length;
                        CodedIo.WriteUInt32(s, length);
                        s.Write(ms.ToArray(), 0, (int)length);
                    }
                }
            }

            // Device and BackupDevice are independent: either, both or neither may be written,
            // each under its own key.
            if (message.Device != null)
            {
                s.WriteByte(34);
                using (MemoryStream ms = new MemoryStream())
                {
                    DeviceInfo.WriteTo(ms, message.Device);
                    uint length = (uint)ms.Length;
                    CodedIo.WriteUInt32(s, length);
                    s.Write(ms.ToArray(), 0, (int)length);
                }
            }

            // Same layout as Device under key 42. Readers store it separately, even though the
            // body format is identical.
            if (message.BackupDevice != null)
            {
                s.WriteByte(42);
                using (MemoryStream ms = new MemoryStream())
                {
                    DeviceInfo.WriteTo(ms, message.BackupDevice);
                    uint length = (uint)ms.Length;
                    CodedIo.WriteUInt32(s, length);
                    s.Write(ms.ToArray(), 0, (int)length);
                }
            }
        }

        /// <summary>
        /// Renders the whole tree into a new array without a length prefix. The result reads back
        /// through FromBytes.
        /// </summary>
        public static byte[] ToBytes(Snapshot message)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                WriteTo(ms, message);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the byte count before the serialized bytes so several snapshots can share one
        /// stream. FromDelimitedStream and MergeFromDelimited read this layout back.
        /// </summary>
        public static void WriteDelimitedTo(Stream s, Snapshot message)
        {
            byte[] bytes = ToBytes(message);
            CodedIo.WriteUInt32(s, (uint)bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Builds a snapshot stamped with the current local time. Timestamp is taken from the
        /// wall-clock value without its offset, and UtcOffset stores the offset in whole seconds:
        /// +02:00 gives 7200 and -05:30 gives -19800. The trails list is stored by reference, so
        /// later changes to it show up in the snapshot.
        /// </summary>
        internal static Snapshot CreateSnapshot(List<Trail> trails)
        {
            // DateTimeOffset.Now is read once, so the timestamp and the offset come from the same
            // instant.
            DateTimeOffset now = DateTimeOffset.Now;
            return
                new Snapshot
                    {Started = new Message {Timestamp = TimeConverter.ToTimestamp(now.DateTime), UtcOffset = (int)now.Offset.TotalSeconds}, Trails = trails};
        }

        /// <summary>
        /// Serializes the full tree and returns its byte count. The cost therefore grows with the
        /// data, and it throws the same exceptions as WriteTo, for example when Started is null.
        /// </summary>
        internal int CalculateSize()
        {
            return ToBytes(this).Length;
        }

        /// <summary>
        /// A single location sample. Latitude and longitude travel as raw 8-byte doubles, and the
        /// other five members as integers, so fractional accuracy, heading, speed and altitude are
        /// truncated when taken from a Geocoordinate. WriteTo writes all seven fields every time,
        /// zeros included.
        /// </summary>
        internal class GeoPosition
        {
            private double latitude;

            private double longitude;

            /// <summary>
            /// Set by TimeConverter.ToTimestamp from the coordinate's time. Written as an unsigned
            /// 64-bit integer under key 24 (field 3, varint).
            /// </summary>
            private ulong timestamp;

            /// <summary>
            /// Unsigned, so readings from the platform lose their fraction when converted. Written
            /// under key 32 (field 4).
            /// </summary>
            private uint accuracy;

            /// <summary>
            /// Heading, under key 40 (field 5). It is 0 both for a heading of zero and for a
            /// reading without a heading.
            /// </summary>
            private uint heading;

            /// <summary>
            /// Speed, under key 48 (field 6). Like heading, 0 also stands for an absent value.
            /// </summary>
            private uint speed;

            /// <summary>
            /// Signed, unlike the other integer members. It is widened to 64 bits on write, so
            /// negative values survive the round trip (see WriteTo).
            /// </summary>
            private int altitude;

            public GeoPosition()
            {
            }

            /// <summary>
            /// Copies a platform location reading. Heading, speed and altitude are nullable in
            /// Geocoordinate and become 0 when the reading lacks them, so 0 cannot tell an absent
            /// value from a real zero.
            /// </summary>
            public GeoPosition(Geocoordinate coordinate)
            {
                this.Latitude = coordinate.Latitude;
                this.Longitude = coordinate.Longitude;
                // Uses the DateTime part of the DateTimeOffset, i.e. the clock time without its
                // offset.
                this.Timestamp = TimeConverter.ToTimestamp(coordinate.Timestamp.DateTime);
                // The cast drops the fraction: an accuracy of 12.9 is stored as 12.
                this.Accuracy = (uint)coordinate.Accuracy;
                // Heading is truncated the same way, so 271.8 becomes 271, and a null heading
                // becomes 0.
                this.Heading = (uint)coordinate.Heading.GetValueOrDefault();
                this.Speed = (uint)coordinate.Speed.GetValueOrDefault();
                // Altitude may be negative, so it goes to a signed int. The cast truncates toward
                // zero, so -3.7 becomes -3.
                this.Altitude = (int)coordinate.Altitude.GetValueOrDefault();
            }

            /// <summary>
            /// Gets or sets the latitude, in degrees.
            /// </summary>
            public double Latitude
            {
                get { return this.latitude; }
                set { this.latitude = value; }
            }

            /// <summary>
            /// Gets or sets the longitude, in degrees.
            /// </summary>
            public double Longitude
            {
                get { return this.longitude; }
                set { this.longitude = value; }
            }

            public ulong Timestamp
            {
                get { return this.timestamp; }
                set { this.timestamp = value; }
            }

            public uint Accuracy
            {
                get { return this.accuracy; }
                set { this.accuracy = value; }
            }

            public uint Heading
            {
                get { return this.heading; }
                set { this.heading = value; }
            }

            public uint Speed
            {
                get { return this.speed; }
                set { this.speed = value; }
            }

            public int Altitude
            {
                get { return this.altitude; }
                set { this.altitude = value; }
            }

            /// <summary>
            /// Same factory set as Snapshot: FromStream reads to end of stream, FromDelimitedStream
            /// expects a length prefix, FromLimitedStream takes an explicit byte count, and the
            /// byte-array variants wrap a MemoryStream. SegmentInfo and Event read their positions
            /// only through the delimited form.
            /// </summary>
            public static GeoPosition FromStream(Stream s)
            {
                GeoPosition message = new GeoPosition();
                MergeFrom(s, message);
                return message;
            }

            public static GeoPosition FromDelimitedStream(Stream s)
            {
                GeoPosition message = new GeoPosition();
                MergeFromDelimited(s, message);
                return message;
            }

            public static GeoPosition FromLimitedStream(Stream s, int length)
            {
                GeoPosition message = new GeoPosition();
                MergeFromLimited(s, length, message);
                return message;
            }

            public static GeoPosition FromBytes(byte[] bytes)
            {
                GeoPosition message = new GeoPosition();
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            public static GeoPosition MergeFromBytes(byte[] bytes, GeoPosition message)
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            /// <summary>
            /// Reads keys until end of stream. The two doubles are read with a BinaryReader and the
            /// integers with CodedIo. There are no nested records, so a repeated key simply
            /// overwrites the earlier value.
            /// </summary>
            public static GeoPosition MergeFrom(Stream s, GeoPosition message)
            {
                // Not disposed, because disposing a BinaryReader also closes the stream it wraps,
                // and the caller still needs that stream.
                BinaryReader reader = new BinaryReader(s);
                while (true)
                {
                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        break;
                    }

                    switch (key)
                    {
                        // Key 9 is field 1 with the 64-bit fixed wire type (1 << 3 | 1). Eight
                        // bytes follow, which BinaryReader.ReadDouble reads as a little-endian
                        // double, matching BinaryWriter on the write side. Key 17 is field 2 in
                        // the same form.
                        case 9:
                            message.Latitude = reader.ReadDouble();
                            continue;
                        case 17:
                            message.Longitude = reader.ReadDouble();
                            continue;
                        // Keys 24 to 56 are fields 3 to 7 with the varint wire type (field << 3 |
                        // 0).
                        case 24:
                            message.Timestamp = CodedIo.ReadUInt64(s);
                            continue;
                        case 32:
                            message.Accuracy = CodedIo.ReadUInt32(s);
                            continue;
                        case 40:
                            message.Heading = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.Speed = CodedIo.ReadUInt32(s);
                            continue;
                        // Reads the full 64-bit value and narrows it to int, which undoes the sign
                        // extension WriteTo applies. A value of -5 written as 2^64 - 5 therefore
                        // reads back as -5.
                        case 56:
                            message.Altitude = (int)CodedIo.ReadUInt64(s);
                            continue;
                    }

                    // Any other byte, whether an unknown field or a multi-byte key, is completed
                    // as a tag and skipped, so position data from a writer with more fields still
                    // parses.
                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Delimited reader used by SegmentInfo and Event for their Position members. The
            /// prefix becomes an absolute end position, and keys are read until Position reaches it
            /// exactly.
            /// </summary>
            public static GeoPosition MergeFromDelimited(Stream s, GeoPosition message)
            {
                BinaryReader reader = new BinaryReader(s);
                long length = CodedIo.ReadUInt32(s);
                length += s.Position;
                while (true)
                {
                    if (s.Position >= length)
                    {
                        if (s.Position == length)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    // End of stream before the computed end means the prefix claimed more bytes
                    // than exist.
                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 9:
                            message.Latitude = reader.ReadDouble();
                            continue;
                        case 17:
                            message.Longitude = reader.ReadDouble();
                            continue;
                        case 24:
                            message.Timestamp = CodedIo.ReadUInt64(s);
                            continue;
                        case 32:
                            message.Accuracy = CodedIo.ReadUInt32(s);
                            continue;
                        case 40:
                            message.Heading = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.Speed = CodedIo.ReadUInt32(s);
                            continue;
                        case 56:
                            message.Altitude = (int)CodedIo.ReadUInt64(s);
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Explicit-length reader. A length of 0 returns the instance unchanged.
            /// </summary>
            public static GeoPosition MergeFromLimited(Stream s, int length, GeoPosition message)
            {
                BinaryReader reader = new BinaryReader(s);
                // Absolute end computed from the current position. Example: Position 10 and length
                // 28 give 38.
                long finalPosition = s.Position + length;
                while (true)
                {
                    if (s.Position >= finalPosition)
                    {
                        if (s.Position == finalPosition)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 9:
                            message.Latitude = reader.ReadDouble();
                            continue;
                        case 17:
                            message.Longitude = reader.ReadDouble();
                            continue;
                        case 24:
                            message.Timestamp = CodedIo.ReadUInt64(s);
                            continue;
                        case 32:
                            message.Accuracy = CodedIo.ReadUInt32(s);
                            continue;
                        case 40:
                            message.Heading = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.Speed = CodedIo.ReadUInt32(s);
                            continue;
                        case 56:
                            message.Altitude = (int)CodedIo.ReadUInt64(s);
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Writes all seven fields in field order with no null or zero checks, so the size
            /// depends only on the integer values. With every integer member 0 it is 28 bytes: two
            /// doubles at 9 bytes each (key plus 8), and five one-byte keys each followed by a
            /// one-byte value.
            /// </summary>
            public static void WriteTo(Stream s, GeoPosition message)
            {
                // BinaryWriter writes each double as 8 little-endian bytes straight to s. It is
                // not disposed, since that would close s.
                BinaryWriter writer = new BinaryWriter(s);
                s.WriteByte(9);
                writer.Write(message.Latitude);
                s.WriteByte(17);
                writer.Write(message.Longitude);
                s.WriteByte(24);
                CodedIo.WriteUInt64(s, message.Timestamp);
                s.WriteByte(32);
                CodedIo.WriteUInt32(s, message.Accuracy);
                s.WriteByte(40);
                CodedIo.WriteUInt32(s, message.Heading);
                s.WriteByte(48);
                CodedIo.WriteUInt32(s, message.Speed);
                // The int is widened to ulong with sign extension. A negative altitude such as -5
                // becomes 2^64 - 5 and takes the longest varint form, and MergeFrom narrows it
                // back.
                s.WriteByte(56);
                CodedIo.WriteUInt64(s, (ulong)message.Altitude);
            }

            public static byte[] ToBytes(GeoPosition message)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    WriteTo(ms, message);
                    return ms.ToArray();
                }
            }

            /// <summary>
            /// Length-prefixed form read by MergeFromDelimited. The body is rendered to an array
            /// first so its length is known before it is written.
            /// </summary>
            public static void WriteDelimitedTo(Stream s, GeoPosition message)
            {
                byte[] bytes = ToBytes(message);
                CodedIo.WriteUInt32(s, (uint)bytes.Length);
                s.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// One recorded trail: an identifier, a required SegmentInfo and an ordered list of Event
        /// entries. After any read, Events is not null. WriteTo requires Segment.
        /// </summary>
        internal class Trail
        {
            /// <summary>
            /// Written every time under key 8 (field 1, varint), so a default of 0 also goes out.
            /// </summary>
            private ulong trailId;

            /// <summary>
            /// Required on write, under key 18. On read, repeated occurrences merge into one
            /// instance.
            /// </summary>
            private SegmentInfo segment;

            /// <summary>
            /// Appended to in stream order on read, one Event per key-26 field.
            /// </summary>
            private List<Event> events;

            public ulong TrailId
            {
                get { return this.trailId; }
                set { this.trailId = value; }
            }

            public SegmentInfo Segment
            {
                get { return this.segment; }
                set { this.segment = value; }
            }

            public List<Event> Events
            {
                get { return this.events; }
                set { this.events = value; }
            }

            /// <summary>
            /// Factory set matching Snapshot's. Snapshot itself uses only FromDelimitedStream,
            /// because every trail in a snapshot is length-prefixed.
            /// </summary>
            public static Trail FromStream(Stream s)
            {
                Trail message = new Trail();
                MergeFrom(s, message);
                return message;
            }

            public static Trail FromDelimitedStream(Stream s)
            {
                Trail message = new Trail();
                MergeFromDelimited(s, message);
                return message;
            }

            public static Trail FromLimitedStream(Stream s, int length)
            {
                Trail message = new Trail();
                MergeFromLimited(s, length, message);
                return message;
            }

            public static Trail FromBytes(byte[] bytes)
            {
                Trail message = new Trail();
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            public static Trail MergeFromBytes(byte[] bytes, Trail message)
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            /// <summary>
            /// Undelimited reader that stops at end of stream. The trail id overwrites, the segment
            /// merges and each event appends, so merging two serialized trails into one instance
            /// concatenates their event lists and keeps the later id.
            /// </summary>
            public static Trail MergeFrom(Stream s, Trail message)
            {
                if (message.Events == null)
                {
                    message.Events = new List<Event>();
                }

                while (true)
                {
                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        break;
                    }

                    switch (key)
                    {
                        case 8:
                            message.TrailId = CodedIo.ReadUInt64(s);
                            continue;
                        // A SegmentInfo arrives with its own length prefix. FromDelimitedStream
                        // and MergeFromDelimited both read that prefix, so this record never needs
                        // to know the segment's size.
                        case 18:
                            if (message.Segment == null)
                            {
                                message.Segment = SegmentInfo.FromDelimitedStream(s);
                            }
                            else
                            {
                                SegmentInfo.MergeFromDelimited(s, message.Segment);
                            }

                            continue;
                        // Each event is its own length-prefixed record, so the end of an Event,
                        // including any unknown fields inside it, is fixed by its prefix and
                        // cannot spill into the trail.
                        case 26:
                            message.Events.Add(Event.FromDelimitedStream(s));
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Prefixed variant, used by Snapshot for each trail. It creates Events before reading
            /// the prefix, so even a zero-length trail ends with an empty list.
            /// </summary>
            public static Trail MergeFromDelimited(Stream s, Trail message)
            {
                if (message.Events == null)
                {
                    message.Events = new List<Event>();
                }

                long length = CodedIo.ReadUInt32(s);
                length += s.Position;
                while (true)
                {
                    // Same boundary rule as the other delimited readers: exactly at the end
                    // finishes, past it throws InvalidOperationException.
                    if (s.Position >= length)
                    {
                        if (s.Position == length)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 8:
                            message.TrailId = CodedIo.ReadUInt64(s);
                            continue;
                        case 18:
                            if (message.Segment == null)
                            {
                                message.Segment = SegmentInfo.FromDelimitedStream(s);
                            }
                            else
                            {
                                SegmentInfo.MergeFromDelimited(s, message.Segment);
                            }

                            continue;
                        case 26:
                            message.Events.Add(Event.FromDelimitedStream(s));
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Explicit-length variant. Once the end position is known, it behaves like
            /// MergeFromDelimited.
            /// </summary>
            public static Trail MergeFromLimited(Stream s, int length, Trail message)
            {
                if (message.Events == null)
                {
                    message.Events = new List<Event>();
                }

                long finalPosition = s.Position + length;
                while (true)
                {
                    if (s.Position >= finalPosition)
                    {
                        if (s.Position == finalPosition)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 8:
                            message.TrailId = CodedIo.ReadUInt64(s);
                            continue;
                        case 18:
                            if (message.Segment == null)
                            {
                                message.Segment = SegmentInfo.FromDelimitedStream(s);
                            }
                            else
                            {
                                SegmentInfo.MergeFromDelimited(s, message.Segment);
                            }

                            continue;
                        case 26:
                            message.Events.Add(Event.FromDelimitedStream(s));
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    uint fieldNumber = tag.FieldNumber;
                    if (fieldNumber == 0)
                    {
                        throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Writes the id, then the required segment, then each event with its own length.
            /// ArgumentNullException is thrown when Segment is null.
            /// </summary>
            public static void WriteTo(Stream s, Trail message)
            {
                s.WriteByte(8);
                CodedIo.WriteUInt64(s, message.TrailId);
                if (message.Segment == null)
                {
                    throw new ArgumentNullException(Utilities.ErrorMessages.SegmentField, Utilities.ErrorMessages.RequiredFieldMissing);
                }

                // Key 18, then the segment's length, then its body, matching what
                // SegmentInfo.FromDelimitedStream reads.
                s.WriteByte(18);
                using (MemoryStream ms = new MemoryStream())
                {
                    SegmentInfo.WriteTo(ms, message.Segment);
                    uint length = (uint)ms.Length;
                    CodedIo.WriteUInt32(s, length);
                    s.Write(ms.ToArray(), 0, (int)length);
                }

                // A null Events list writes nothing for field 3, the same as an empty one.
                if (message.Events != null)
                {
                    foreach (Event element in message.Events)
                    {
                        s.WriteByte(26);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            Event.WriteTo(ms, element);
                            uint length = (uint)ms.Length;
                            CodedIo.WriteUInt32(s, length);
                            s.Write(ms.ToArray(), 0, (int)length);
                        }
                    }
                }
            }

            public static byte[] ToBytes(Trail message)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    WriteTo(ms, message);
                    return ms.ToArray();
                }
            }

            public static void WriteDelimitedTo(Stream s, Trail message)
            {
                byte[] bytes = ToBytes(message);
                CodedIo.WriteUInt32(s, (uint)bytes.Length);
                s.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// Creates new object that is a copy of the current instance.
            /// </summary>
            public Trail Clone()
            {
                // MemberwiseClone is shallow. The copy gets its own TrailId value but shares the
                // Segment instance and the Events list with the original, so adding an event to
                // one shows up in the other.
                return (Trail)this.MemberwiseClone();
            }

            /// <summary>
            /// Descriptive record for a trail: a required timestamp and name, plus an optional
            /// position and metric. It travels under key 18 of Trail.
            /// </summary>
            internal class SegmentInfo
            {
                /// <summary>
                /// A Message, read and written through Message's own delimited methods like
                /// Snapshot's stamps. Required on write.
                /// </summary>
                private Message timestamp;

                /// <summary>
                /// Required on write and encoded as UTF-8. Only null is rejected.
                /// </summary>
                private string name;

                /// <summary>
                /// Optional. Uses the same GeoPosition format as Event.Position.
                /// </summary>
                private GeoPosition position;

                /// <summary>
                /// Optional metric data, written under key 34 (field 4).
                /// </summary>
                private MetricInfo metric;

                public Message Timestamp
                {
                    get { return this.timestamp; }
                    set { this.timestamp = value; }
                }

                public string Name
                {
                    get { return this.name; }
                    set { this.name = value; }
                }

                public GeoPosition Position
                {
                    get { return this.position; }
                    set { this.position = value; }
                }

                public MetricInfo Metric
                {
                    get { return this.metric; }
                    set { this.metric = value; }
                }

                /// <summary>
                /// Factory set matching the other classes. Trail uses only the delimited form.
                /// </summary>
                public static SegmentInfo FromStream(Stream s)
                {
                    SegmentInfo message = new SegmentInfo();
                    MergeFrom(s, message);
                    return message;
                }

                public static SegmentInfo FromDelimitedStream(Stream s)
                {
                    SegmentInfo message = new SegmentInfo();
                    MergeFromDelimited(s, message);
                    return message;
                }

                public static SegmentInfo FromLimitedStream(Stream s, int length)
                {
                    SegmentInfo message = new SegmentInfo();
                    MergeFromLimited(s, length, message);
                    return message;
                }

                public static SegmentInfo FromBytes(byte[] bytes)
                {
                    SegmentInfo message = new SegmentInfo();
                    using (MemoryStream ms = new MemoryStream(bytes))
                    {
                        MergeFrom(ms, message);
                    }

                    return message;
                }

                public static SegmentInfo MergeFromBytes(byte[] bytes, SegmentInfo message)
                {
                    using (MemoryStream ms = new MemoryStream(bytes))
                    {
                        MergeFrom(ms, message);
                    }

                    return message;
                }

                /// <summary>
                /// Undelimited reader. Each Name occurrence replaces the earlier one, while
                /// timestamp, position and metric merge into existing instances, so a later partial
                /// record overrides only the fields it carries.
                /// </summary>
                public static SegmentInfo MergeFrom(Stream s, SegmentInfo message)
                {
                    while (true)
                    {
                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            break;
                        }

                        switch (key)
                        {
                            // Key 10 is field 1, length-delimited. The Message carries its own
                            // prefix, which ParseDelimited and MergeDelimited consume.
                            case 10:
                                if (message.Timestamp == null)
                                {
                                    message.Timestamp = Message.ParseDelimited(s);
                                }
                                else
                                {
                                    Message.MergeDelimited(s, message.Timestamp);
                                }

                                continue;
                            // Strings are read through CodedIo.ReadString, and a later Name field
                            // replaces an earlier one outright.
                            case 18:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            // Key 26 is field 3. A repeated position merges, so a later
                            // GeoPosition that sets only some keys overwrites only those members.
                            case 26:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                            case 34:
                                if (message.Metric == null)
                                {
                                    message.Metric = MetricInfo.FromDelimitedStream(s);
                                }
                                else
                                {
                                    MetricInfo.MergeFromDelimited(s, message.Metric);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Prefixed variant used by Trail. There is no list to set up, so the method begins
                /// directly with the prefix.
                /// </summary>
                public static SegmentInfo MergeFromDelimited(Stream s, SegmentInfo message)
                {
                    long length = CodedIo.ReadUInt32(s);
                    length += s.Position;
                    while (true)
                    {
                        // Exactly at the end finishes. Beyond it means a value crossed the segment
                        // boundary, and reading stops with InvalidOperationException.
                        if (s.Position >= length)
                        {
                            if (s.Position == length)
                            {
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                            }
                        }

                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            throw new EndOfStreamException();
                        }

                        switch (key)
                        {
                            case 10:
                                if (message.Timestamp == null)
                                {
                                    message.Timestamp = Message.ParseDelimited(s);
                                }
                                else
                                {
                                    Message.MergeDelimited(s, message.Timestamp);
                                }

                                continue;
                            case 18:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            case 26:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                            case 34:
                                if (message.Metric == null)
                                {
                                    message.Metric = MetricInfo.FromDelimitedStream(s);
                                }
                                else
                                {
                                    MetricInfo.MergeFromDelimited(s, message.Metric);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Explicit-length variant with the same boundary checks.
                /// </summary>
                public static SegmentInfo MergeFromLimited(Stream s, int length, SegmentInfo message)
                {
                    long finalPosition = s.Position + length;
                    while (true)
                    {
                        if (s.Position >= finalPosition)
                        {
                            if (s.Position == finalPosition)
                            {
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                            }
                        }

                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            throw new EndOfStreamException();
                        }

                        switch (key)
                        {
                            case 10:
                                if (message.Timestamp == null)
                                {
                                    message.Timestamp = Message.ParseDelimited(s);
                                }
                                else
                                {
                                    Message.MergeDelimited(s, message.Timestamp);
                                }

                                continue;
                            case 18:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            case 26:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                            case 34:
                                if (message.Metric == null)
                                {
                                    message.Metric = MetricInfo.FromDelimitedStream(s);
                                }
                                else
                                {
                                    MetricInfo.MergeFromDelimited(s, message.Metric);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Checks Timestamp and then Name, throwing ArgumentNullException for the first one
                /// that is null. Position and Metric are written only when present.
                /// </summary>
                public static void WriteTo(Stream s, SegmentInfo message)
                {
                    if (message.Timestamp == null)
                    {
                        throw new ArgumentNullException(Utilities.ErrorMessages.TimestampField, Utilities.ErrorMessages.RequiredFieldMissing);
                    }

                    // Key 10, then the Message body's length, then the body, rendered via a
                    // scratch MemoryStream because the length must come first.
                    s.WriteByte(10);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        Message.WriteTo(ms, message.Timestamp);
                        uint length = (uint)ms.Length;
                        CodedIo.WriteUInt32(s, length);
                        s.Write(ms.ToArray(), 0, (int)length);
                    }

                    if (message.Name == null)
                    {
                        throw new ArgumentNullException(Utilities.ErrorMessages.NameField, Utilities.ErrorMessages.RequiredFieldMissing);
                    }

                    s.WriteByte(18);
                    // The string is turned into UTF-8 bytes here and passed to WriteBytes under
                    // the length-delimited key 18. CodedIo.ReadString reverses this on read.
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Name));
                    if (message.Position != null)
                    {
                        s.WriteByte(26);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            GeoPosition.WriteTo(ms, message.Position);
                            uint length = (uint)ms.Length;
                            CodedIo.WriteUInt32(s, length);
                            s.Write(ms.ToArray(), 0, (int)length);
                        }
                    }

                    // Metric is optional. When present it goes out under key 34 with its own
                    // length, so MetricInfo.FromDelimitedStream can find its end.
                    if (message.Metric != null)
                    {
                        s.WriteByte(34);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            MetricInfo.WriteTo(ms, message.Metric);
                            uint length = (uint)ms.Length;
                            CodedIo.WriteUInt32(s, length);
                            s.Write(ms.ToArray(), 0, (int)length);
                        }
                    }
                }

                public static byte[] ToBytes(SegmentInfo message)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        WriteTo(ms, message);
                        return ms.ToArray();
                    }
                }

                public static void WriteDelimitedTo(Stream s, SegmentInfo message)
                {
                    byte[] bytes = ToBytes(message);
                    CodedIo.WriteUInt32(s, (uint)bytes.Length);
                    s.Write(bytes, 0, bytes.Length);
                }

                /// <summary>
                /// Metric block: a kind enum, an optional detail record and a repeated list of
                /// tags. After any read, Tags is a list, never null.
                /// </summary>
                internal class MetricInfo
                {
                    /// <summary>
                    /// Written every time under key 8 (field 1, varint). A default instance writes
                    /// Absolute, which is 0.
                    /// </summary>
                    private MetricKind kind;

                    private MetricDetail detail;

                    private List<MetricTag> tags;

                    public MetricKind Kind
                    {
                        get { return this.kind; }
                        set { this.kind = value; }
                    }

                    public MetricDetail Detail
                    {
                        get { return this.detail; }
                        set { this.detail = value; }
                    }

                    public List<MetricTag> Tags
                    {
                        get { return this.tags; }
                        set { this.tags = value; }
                    }

                    /// <summary>
                    /// Factory set matching the other classes. SegmentInfo reads metrics only
                    /// through the delimited form.
                    /// </summary>
                    public static MetricInfo FromStream(Stream s)
                    {
                        MetricInfo message = new MetricInfo();
                        MergeFrom(s, message);
                        return message;
                    }

                    public static MetricInfo FromDelimitedStream(Stream s)
                    {
                        MetricInfo message = new MetricInfo();
                        MergeFromDelimited(s, message);
                        return message;
                    }

                    public static MetricInfo FromLimitedStream(Stream s, int length)
                    {
                        MetricInfo message = new MetricInfo();
                        MergeFromLimited(s, length, message);
                        return message;
                    }

                    public static MetricInfo FromBytes(byte[] bytes)
                    {
                        MetricInfo message = new MetricInfo();
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            MergeFrom(ms, message);
                        }

                        return message;
                    }

                    public static MetricInfo MergeFromBytes(byte[] bytes, MetricInfo message)
                    {
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            MergeFrom(ms, message);
                        }

                        return message;
                    }

                    /// <summary>
                    /// Undelimited reader: kind overwrites, detail merges and each tag appends.
                    /// </summary>
                    public static MetricInfo MergeFrom(Stream s, MetricInfo message)
                    {
                        if (message.Tags == null)
                        {
                            message.Tags = new List<MetricTag>();
                        }

                        while (true)
                        {
                            int key = s.ReadByte();
                            if (key == -1)
                            {
                                break;
                            }

                            switch (key)
                            {
                                case 8:
                                    // The varint is read as 64 bits and narrowed to int before the
                                    // enum cast. Values other than Absolute and Relative are kept
                                    // as they are, because an enum cast does not check its input.
                                    message.Kind = (MetricKind)(int)CodedIo.ReadUInt64(s);
                                    continue;
                                // Key 18 is field 2. A repeated detail merges into the existing
                                // one, overwriting only the members the new bytes carry.
                                case 18:
                                    if (message.Detail == null)
                                    {
                                        message.Detail = MetricDetail.FromDelimitedStream(s);
                                    }
                                    else
                                    {
                                        MetricDetail.MergeFromDelimited(s, message.Detail);
                                    }

                                    continue;
                                // Tag order on the wire is kept in the list, and tags with the
                                // same key become separate entries.
                                case 26:
                                    message.Tags.Add(MetricTag.FromDelimitedStream(s));
                                    continue;
                            }

                            FieldTag tag = CodedIo.ReadTag((byte)key, s);
                            uint fieldNumber = tag.FieldNumber;
                            if (fieldNumber == 0)
                            {
                                throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                            }

                            CodedIo.SkipField(s, tag);
                        }

                        return message;
                    }

                    /// <summary>
                    /// Prefixed variant used by SegmentInfo for its Metric member. Tags is set up
                    /// before reading, so an empty body still leaves a list.
                    /// </summary>
                    public static MetricInfo MergeFromDelimited(Stream s, MetricInfo message)
                    {
                        if (message.Tags == null)
                        {
                            message.Tags = new List<MetricTag>();
                        }

                        long length = CodedIo.ReadUInt32(s);
                        length += s.Position;
                        while (true)
                        {
                            if (s.Position >= length)
                            {
                                if (s.Position == length)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                }
                            }

                            int key = s.ReadByte();
                            if (key == -1)
                            {
                                throw new EndOfStreamException();
                            }

                            switch (key)
                            {
                                case 8:
                                    message.Kind = (MetricKind)(int)CodedIo.ReadUInt64(s);
                                    continue;
                                case 18:
                                    if (message.Detail == null)
                                    {
                                        message.Detail = MetricDetail.FromDelimitedStream(s);
                                    }
                                    else
                                    {
                                        MetricDetail.MergeFromDelimited(s, message.Detail);
                                    }

                                    continue;
                                case 26:
                                    message.Tags.Add(MetricTag.FromDelimitedStream(s));
                                    continue;
                            }

                            FieldTag tag = CodedIo.ReadTag((byte)key, s);
                            uint fieldNumber = tag.FieldNumber;
                            if (fieldNumber == 0)
                            {
                                throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                            }

                            CodedIo.SkipField(s, tag);
                        }

                        return message;
                    }

                    /// <summary>
                    /// Explicit-length variant with the same Tags setup.
                    /// </summary>
                    public static MetricInfo MergeFromLimited(Stream s, int length, MetricInfo message)
                    {
                        if (message.Tags == null)
                        {
                            message.Tags = new List<MetricTag>();
                        }

                        long finalPosition = s.Position + length;
                        while (true)
                        {
                            if (s.Position >= finalPosition)
                            {
                                if (s.Position == finalPosition)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                }
                            }

                            int key = s.ReadByte();
                            if (key == -1)
                            {
                                throw new EndOfStreamException();
                            }

                            switch (key)
                            {
                                case 8:
                                    message.Kind = (MetricKind)(int)CodedIo.ReadUInt64(s);
                                    continue;
                                case 18:
                                    if (message.Detail == null)
                                    {
                                        message.Detail = MetricDetail.FromDelimitedStream(s);
                                    }
                                    else
                                    {
                                        MetricDetail.MergeFromDelimited(s, message.Detail);
                                    }

                                    continue;
                                case 26:
                                    message.Tags.Add(MetricTag.FromDelimitedStream(s));
                                    continue;
                            }

                            FieldTag tag = CodedIo.ReadTag((byte)key, s);
                            uint fieldNumber = tag.FieldNumber;
                            if (fieldNumber == 0)
                            {
                                throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                            }

                            CodedIo.SkipField(s, tag);
                        }

                        return message;
                    }

                    /// <summary>
                    /// Kind always goes first, Detail only when non-null, and each tag as its own
                    /// length-prefixed entry.
                    /// </summary>
                    public static void WriteTo(Stream s, MetricInfo message)
                    {
                        s.WriteByte(8);
                        // Enum to ulong: Absolute writes 0 and Relative writes 1.
                        CodedIo.WriteUInt64(s, (ulong)message.Kind);
                        if (message.Detail != null)
                        {
                            s.WriteByte(18);
                            using (MemoryStream ms = new MemoryStream())
                            {
                                MetricDetail.WriteTo(ms, message.Detail);
                                uint length = (uint)ms.Length;
                                CodedIo.WriteUInt32(s, length);
                                s.Write(ms.ToArray(), 0, (int)length);
                            }
                        }

                        // A null Tags list writes no field-3 entries, the same output as an empty
                        // list.
                        if (message.Tags != null)
                        {
                            foreach (MetricTag element in message.Tags)
                            {
                                s.WriteByte(26);
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    MetricTag.WriteTo(ms, element);
                                    uint length = (uint)ms.Length;
                                    CodedIo.WriteUInt32(s, length);
                                    s.Write(ms.ToArray(), 0, (int)length);
                                }
                            }
                        }
                    }

                    public static byte[] ToBytes(MetricInfo message)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            WriteTo(ms, message);
                            return ms.ToArray();
                        }
                    }

                    public static void WriteDelimitedTo(Stream s, MetricInfo message)
                    {
                        byte[] bytes = ToBytes(message);
                        CodedIo.WriteUInt32(s, (uint)bytes.Length);
                        s.Write(bytes, 0, bytes.Length);
                    }

                    /// <summary>
                    /// Summary figures for a metric. Minimum, Maximum, Total and Samples are
                    /// unsigned and Scale is signed; Label and Unit are optional strings. Neither
                    /// reading nor writing checks how the numbers relate to each other, for example
                    /// whether Minimum is at most Maximum.
                    /// </summary>
                    internal class MetricDetail
                    {
                        private string label;

                        /// <summary>
                        /// Key 16 (field 2, varint). Written even when 0.
                        /// </summary>
                        private uint minimum;

                        private uint maximum;

                        private uint total;

                        private uint samples;

                        /// <summary>
                        /// The only signed member. It is read and written with CodedIo's Int32
                        /// methods rather than the UInt32 ones.
                        /// </summary>
                        private int scale;

                        private string unit;

                        public string Label
                        {
                            get { return this.label; }
                            set { this.label = value; }
                        }

                        public uint Minimum
                        {
                            get { return this.minimum; }
                            set { this.minimum = value; }
                        }

                        public uint Maximum
                        {
                            get { return this.maximum; }
                            set { this.maximum = value; }
                        }

                        public uint Total
                        {
                            get { return this.total; }
                            set { this.total = value; }
                        }

                        public uint Samples
                        {
                            get { return this.samples; }
                            set { this.samples = value; }
                        }

                        public int Scale
                        {
                            get { return this.scale; }
                            set { this.scale = value; }
                        }

                        public string Unit
                        {
                            get { return this.unit; }
                            set { this.unit = value; }
                        }

                        /// <summary>
                        /// Factory set matching the other classes. MetricInfo reads details only
                        /// through the delimited form.
                        /// </summary>
                        public static MetricDetail FromStream(Stream s)
                        {
                            MetricDetail message = new MetricDetail();
                            MergeFrom(s, message);
                            return message;
                        }

                        public static MetricDetail FromDelimitedStream(Stream s)
                        {
                            MetricDetail message = new MetricDetail();
                            MergeFromDelimited(s, message);
                            return message;
                        }

                        public static MetricDetail FromLimitedStream(Stream s, int length)
                        {
                            MetricDetail message = new MetricDetail();
                            MergeFromLimited(s, length, message);
                            return message;
                        }

                        public static MetricDetail FromBytes(byte[] bytes)
                        {
                            MetricDetail message = new MetricDetail();
                            using (MemoryStream ms = new MemoryStream(bytes))
                            {
                                MergeFrom(ms, message);
                            }

                            return message;
                        }

                        public static MetricDetail MergeFromBytes(byte[] bytes, MetricDetail message)
                        {
                            using (MemoryStream ms = new MemoryStream(bytes))
                            {
                                MergeFrom(ms, message);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Undelimited reader. Every field simply overwrites, since there are no
                        /// nested or repeated members.
                        /// </summary>
                        public static MetricDetail MergeFrom(Stream s, MetricDetail message)
                        {
                            while (true)
                            {
                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    break;
                                }

                                switch (key)
                                {
                                    // Key 10 is field 1, length-delimited. A later Label replaces
                                    // the earlier one.
                                    case 10:
                                        message.Label = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Minimum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 24:
                                        message.Maximum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 32:
                                        message.Total = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 40:
                                        message.Samples = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 48:
                                        // Key 48 is field 6, varint, decoded through ReadInt32 so
                                        // the sign survives.
                                        message.Scale = CodedIo.ReadInt32(s);
                                        continue;
                                    // Key 58 is field 7, length-delimited (7 << 3 | 2).
                                    case 58:
                                        message.Unit = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Prefixed variant used by MetricInfo. It stops exactly at the computed
                        /// end or throws.
                        /// </summary>
                        public static MetricDetail MergeFromDelimited(Stream s, MetricDetail message)
                        {
                            long length = CodedIo.ReadUInt32(s);
                            length += s.Position;
                            while (true)
                            {
                                if (s.Position >= length)
                                {
                                    if (s.Position == length)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                    }
                                }

                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    throw new EndOfStreamException();
                                }

                                switch (key)
                                {
                                    case 10:
                                        message.Label = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Minimum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 24:
                                        message.Maximum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 32:
                                        message.Total = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 40:
                                        message.Samples = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 48:
                                        message.Scale = CodedIo.ReadInt32(s);
                                        continue;
                                    case 58:
                                        message.Unit = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Explicit-length variant.
                        /// </summary>
                        public static MetricDetail MergeFromLimited(Stream s, int length, MetricDetail message)
                        {
                            long finalPosition = s.Position + length;
                            while (true)
                            {
                                if (s.Position >= finalPosition)
                                {
                                    if (s.Position == finalPosition)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                    }
                                }

                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    throw new EndOfStreamException();
                                }

                                switch (key)
                                {
                                    case 10:
                                        message.Label = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Minimum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 24:
                                        message.Maximum = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 32:
                                        message.Total = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 40:
                                        message.Samples = CodedIo.ReadUInt32(s);
                                        continue;
                                    case 48:
                                        message.Scale = CodedIo.ReadInt32(s);
                                        continue;
                                    case 58:
                                        message.Unit = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// The optional strings are written only when non-null. The five numbers
                        /// are written every time, so a default instance still writes Minimum
                        /// through Scale as zeros.
                        /// </summary>
                        public static void WriteTo(Stream s, MetricDetail message)
                        {
                            if (message.Label != null)
                            {
                                s.WriteByte(10);
                                CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Label));
                            }

                            // Fields 2 to 6 go out in order, each as a one-byte key followed by
                            // its value.
                            s.WriteByte(16);
                            CodedIo.WriteUInt32(s, message.Minimum);
                            s.WriteByte(24);
                            CodedIo.WriteUInt32(s, message.Maximum);
                            s.WriteByte(32);
                            CodedIo.WriteUInt32(s, message.Total);
                            s.WriteByte(40);
                            CodedIo.WriteUInt32(s, message.Samples);
                            s.WriteByte(48);
                            CodedIo.WriteInt32(s, message.Scale);
                            if (message.Unit != null)
                            {
                                s.WriteByte(58);
                                CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Unit));
                            }
                        }

                        public static byte[] ToBytes(MetricDetail message)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                WriteTo(ms, message);
                                return ms.ToArray();
                            }
                        }

                        public static void WriteDelimitedTo(Stream s, MetricDetail message)
                        {
                            byte[] bytes = ToBytes(message);
                            CodedIo.WriteUInt32(s, (uint)bytes.Length);
                            s.Write(bytes, 0, bytes.Length);
                        }
                    }

                    /// <summary>
                    /// One key/value entry on a metric, with a signed level. Key is required on
                    /// write; Value is optional.
                    /// </summary>
                    internal class MetricTag
                    {
                        private string key;

                        /// <summary>
                        /// Signed. Read and written through the Int32 helpers under key 16 (field
                        /// 2).
                        /// </summary>
                        private int level;

                        private string value;

                        public string Key
                        {
                            get { return this.key; }
                            set { this.key = value; }
                        }

                        public int Level
                        {
                            get { return this.level; }
                            set { this.level = value; }
                        }

                        public string Value
                        {
                            get { return this.value; }
                            set { this.value = value; }
                        }

                        /// <summary>
                        /// Factory set matching the other classes. MetricInfo reads tags only
                        /// through the delimited form.
                        /// </summary>
                        public static MetricTag FromStream(Stream s)
                        {
                            MetricTag message = new MetricTag();
                            MergeFrom(s, message);
                            return message;
                        }

                        public static MetricTag FromDelimitedStream(Stream s)
                        {
                            MetricTag message = new MetricTag();
                            MergeFromDelimited(s, message);
                            return message;
                        }

                        public static MetricTag FromLimitedStream(Stream s, int length)
                        {
                            MetricTag message = new MetricTag();
                            MergeFromLimited(s, length, message);
                            return message;
                        }

                        public static MetricTag FromBytes(byte[] bytes)
                        {
                            MetricTag message = new MetricTag();
                            using (MemoryStream ms = new MemoryStream(bytes))
                            {
                                MergeFrom(ms, message);
                            }

                            return message;
                        }

                        public static MetricTag MergeFromBytes(byte[] bytes, MetricTag message)
                        {
                            using (MemoryStream ms = new MemoryStream(bytes))
                            {
                                MergeFrom(ms, message);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Undelimited reader. All three fields overwrite.
                        /// </summary>
                        public static MetricTag MergeFrom(Stream s, MetricTag message)
                        {
                            while (true)
                            {
                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    break;
                                }

                                switch (key)
                                {
                                    // Key 10 is field 1, the tag's key string. Key 26 below is
                                    // field 3, its value.
                                    case 10:
                                        message.Key = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Level = CodedIo.ReadInt32(s);
                                        continue;
                                    case 26:
                                        message.Value = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Prefixed variant used by MetricInfo for each entry in Tags.
                        /// </summary>
                        public static MetricTag MergeFromDelimited(Stream s, MetricTag message)
                        {
                            long length = CodedIo.ReadUInt32(s);
                            length += s.Position;
                            while (true)
                            {
                                if (s.Position >= length)
                                {
                                    if (s.Position == length)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                    }
                                }

                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    throw new EndOfStreamException();
                                }

                                switch (key)
                                {
                                    case 10:
                                        message.Key = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Level = CodedIo.ReadInt32(s);
                                        continue;
                                    case 26:
                                        message.Value = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Explicit-length variant.
                        /// </summary>
                        public static MetricTag MergeFromLimited(Stream s, int length, MetricTag message)
                        {
                            long finalPosition = s.Position + length;
                            while (true)
                            {
                                if (s.Position >= finalPosition)
                                {
                                    if (s.Position == finalPosition)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                                    }
                                }

                                int key = s.ReadByte();
                                if (key == -1)
                                {
                                    throw new EndOfStreamException();
                                }

                                switch (key)
                                {
                                    case 10:
                                        message.Key = CodedIo.ReadString(s);
                                        continue;
                                    case 16:
                                        message.Level = CodedIo.ReadInt32(s);
                                        continue;
                                    case 26:
                                        message.Value = CodedIo.ReadString(s);
                                        continue;
                                }

                                FieldTag tag = CodedIo.ReadTag((byte)key, s);
                                uint fieldNumber = tag.FieldNumber;
                                if (fieldNumber == 0)
                                {
                                    throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                                }

                                CodedIo.SkipField(s, tag);
                            }

                            return message;
                        }

                        /// <summary>
                        /// Key is checked before any byte is written, so a MetricTag without a key
                        /// leaves s untouched. Level is written every time, Value only when
                        /// non-null.
                        /// </summary>
                        public static void WriteTo(Stream s, MetricTag message)
                        {
                            if (message.Key == null)
                            {
                                throw new ArgumentNullException(Utilities.ErrorMessages.KeyField, Utilities.ErrorMessages.RequiredFieldMissing);
                            }

                            // Key 10, then the UTF-8 bytes of Key through WriteBytes.
                            s.WriteByte(10);
                            CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Key));
                            s.WriteByte(16);
                            CodedIo.WriteInt32(s, message.Level);
                            if (message.Value != null)
                            {
                                s.WriteByte(26);
                                CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Value));
                            }
                        }

                        public static byte[] ToBytes(MetricTag message)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                WriteTo(ms, message);
                                return ms.ToArray();
                            }
                        }

                        public static void WriteDelimitedTo(Stream s, MetricTag message)
                        {
                            byte[] bytes = ToBytes(message);
                            CodedIo.WriteUInt32(s, (uint)bytes.Length);
                            s.Write(bytes, 0, bytes.Length);
                        }
                    }

                    /// <summary>
                    /// Stored as a varint. Absolute is 0, so a new MetricInfo has Absolute as its
                    /// kind.
                    /// </summary>
                    public enum MetricKind
                    {
                        Absolute = 0,

                        Relative = 1
                    }
                }
            }

            /// <summary>
            /// One entry in a trail: a sequence number, seconds since start, a kind, optional name
            /// and source strings, and an optional position. The three numbers are written every
            /// time, the rest only when present.
            /// </summary>
            internal class Event
            {
                private ulong number;

                /// <summary>
                /// Unsigned 64-bit count, written under key 16 (field 2, varint).
                /// </summary>
                private ulong secondsSinceStart;

                /// <summary>
                /// EventKind has no member for 0, so a new Event writes kind 0 unless Kind is set.
                /// </summary>
                private EventKind kind;

                private string name;

                private string source;

                private GeoPosition position;

                public ulong Number
                {
                    get { return this.number; }
                    set { this.number = value; }
                }

                public ulong SecondsSinceStart
                {
                    get { return this.secondsSinceStart; }
                    set { this.secondsSinceStart = value; }
                }

                public EventKind Kind
                {
                    get { return this.kind; }
                    set { this.kind = value; }
                }

                public string Name
                {
                    get { return this.name; }
                    set { this.name = value; }
                }

                public string Source
                {
                    get { return this.source; }
                    set { this.source = value; }
                }

                public GeoPosition Position
                {
                    get { return this.position; }
                    set { this.position = value; }
                }

                /// <summary>
                /// Factory set matching the other classes. Trail reads events only through the
                /// delimited form.
                /// </summary>
                public static Event FromStream(Stream s)
                {
                    Event message = new Event();
                    MergeFrom(s, message);
                    return message;
                }

                public static Event FromDelimitedStream(Stream s)
                {
                    Event message = new Event();
                    MergeFromDelimited(s, message);
                    return message;
                }

                public static Event FromLimitedStream(Stream s, int length)
                {
                    Event message = new Event();
                    MergeFromLimited(s, length, message);
                    return message;
                }

                public static Event FromBytes(byte[] bytes)
                {
                    Event message = new Event();
                    using (MemoryStream ms = new MemoryStream(bytes))
                    {
                        MergeFrom(ms, message);
                    }

                    return message;
                }

                public static Event MergeFromBytes(byte[] bytes, Event message)
                {
                    using (MemoryStream ms = new MemoryStream(bytes))
                    {
                        MergeFrom(ms, message);
                    }

                    return message;
                }

                /// <summary>
                /// Undelimited reader. The numbers and strings overwrite, and Position merges.
                /// </summary>
                public static Event MergeFrom(Stream s, Event message)
                {
                    while (true)
                    {
                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            break;
                        }

                        switch (key)
                        {
                            // Keys 8, 16 and 24 are fields 1 to 3 with the varint wire type.
                            case 8:
                                message.Number = CodedIo.ReadUInt64(s);
                                continue;
                            case 16:
                                message.SecondsSinceStart = CodedIo.ReadUInt64(s);
                                continue;
                            case 24:
                                // As with MetricKind, the varint is narrowed to int and cast to
                                // the enum without a range check.
                                message.Kind = (EventKind)(int)CodedIo.ReadUInt64(s);
                                continue;
                            case 34:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            case 42:
                                message.Source = CodedIo.ReadString(s);
                                continue;
                            // Key 50 is field 6, length-delimited. The position body carries its
                            // own prefix.
                            case 50:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Prefixed variant used by Trail for each event.
                /// </summary>
                public static Event MergeFromDelimited(Stream s, Event message)
                {
                    long length = CodedIo.ReadUInt32(s);
                    length += s.Position;
                    while (true)
                    {
                        if (s.Position >= length)
                        {
                            if (s.Position == length)
                            {
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                            }
                        }

                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            throw new EndOfStreamException();
                        }

                        switch (key)
                        {
                            case 8:
                                message.Number = CodedIo.ReadUInt64(s);
                                continue;
                            case 16:
                                message.SecondsSinceStart = CodedIo.ReadUInt64(s);
                                continue;
                            case 24:
                                message.Kind = (EventKind)(int)CodedIo.ReadUInt64(s);
                                continue;
                            case 34:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            case 42:
                                message.Source = CodedIo.ReadString(s);
                                continue;
                            case 50:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Explicit-length variant.
                /// </summary>
                public static Event MergeFromLimited(Stream s, int length, Event message)
                {
                    long finalPosition = s.Position + length;
                    while (true)
                    {
                        if (s.Position >= finalPosition)
                        {
                            if (s.Position == finalPosition)
                            {
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                            }
                        }

                        int key = s.ReadByte();
                        if (key == -1)
                        {
                            throw new EndOfStreamException();
                        }

                        switch (key)
                        {
                            case 8:
                                message.Number = CodedIo.ReadUInt64(s);
                                continue;
                            case 16:
                                message.SecondsSinceStart = CodedIo.ReadUInt64(s);
                                continue;
                            case 24:
                                message.Kind = (EventKind)(int)CodedIo.ReadUInt64(s);
                                continue;
                            case 34:
                                message.Name = CodedIo.ReadString(s);
                                continue;
                            case 42:
                                message.Source = CodedIo.ReadString(s);
                                continue;
                            case 50:
                                if (message.Position == null)
                                {
                                    message.Position = GeoPosition.FromDelimitedStream(s);
                                }
                                else
                                {
                                    GeoPosition.MergeFromDelimited(s, message.Position);
                                }

                                continue;
                        }

                        FieldTag tag = CodedIo.ReadTag((byte)key, s);
                        uint fieldNumber = tag.FieldNumber;
                        if (fieldNumber == 0)
                        {
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        }

                        CodedIo.SkipField(s, tag);
                    }

                    return message;
                }

                /// <summary>
                /// Writes number, seconds and kind first, all as varints, then the optional strings
                /// and the position.
                /// </summary>
                public static void WriteTo(Stream s, Event message)
                {
                    s.WriteByte(8);
                    CodedIo.WriteUInt64(s, message.Number);
                    s.WriteByte(16);
                    CodedIo.WriteUInt64(s, message.SecondsSinceStart);
                    s.WriteByte(24);
                    // Enum to ulong: Start writes 1 and Wake writes 10.
                    CodedIo.WriteUInt64(s, (ulong)message.Kind);
                    // Name and Source are each written under their own key only when non-null, as
                    // UTF-8 bytes.
                    if (message.Name != null)
                    {
                        s.WriteByte(34);
                        CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Name));
                    }

                    if (message.Source != null)
                    {
                        s.WriteByte(42);
                        CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Source));
                    }

                    // The GeoPosition is rendered into a scratch buffer so its length can be
                    // written before it.
                    if (message.Position != null)
                    {
                        s.WriteByte(50);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            GeoPosition.WriteTo(ms, message.Position);
                            uint length = (uint)ms.Length;
                            CodedIo.WriteUInt32(s, length);
                            s.Write(ms.ToArray(), 0, (int)length);
                        }
                    }
                }

                public static byte[] ToBytes(Event message)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        WriteTo(ms, message);
                        return ms.ToArray();
                    }
                }

                public static void WriteDelimitedTo(Stream s, Event message)
                {
                    byte[] bytes = ToBytes(message);
                    CodedIo.WriteUInt32(s, (uint)bytes.Length);
                    s.Write(bytes, 0, bytes.Length);
                }

                /// <summary>
                /// Estimates a size from a base of 17 plus the UTF-8 byte counts of Name and
                /// Source; Position is not included. Example: Name "Stop" and Source null give 17 +
                /// 4 = 21.
                /// </summary>
                internal int CalculateSize()
                {
                    int sum = 17;
                    sum += this.Name != null ? Encoding.UTF8.GetByteCount(this.Name) : 0;
                    sum += this.Source != null ? Encoding.UTF8.GetByteCount(this.Source) : 0;
                    return sum;
                }

                /// <summary>
                /// Members start at 1, so 0 has no name.
                /// </summary>
                public enum EventKind
                {
                    Start = 1,

                    Stop = 2,

                    Pause = 3,

                    Resume = 4,

                    Tick = 5,

                    Flush = 6,

                    Open = 7,

                    Close = 8,

                    Idle = 9,

                    Wake = 10
                }
            }
        }

        /// <summary>
        /// Device and environment description. Fields 1 to 15 use single-byte keys and are matched
        /// directly. Fields 16 to 22 need two-byte keys and are matched after ReadTag decodes the
        /// field number. The readers set Platform to Desktop before reading.
        /// </summary>
        internal class DeviceInfo
        {
            private string manufacturer;

            private string model;

            private string osName;

            private string osVersion;

            /// <summary>
            /// Key 40 (field 5, varint). ScreenHeight follows under key 48. Both are written even
            /// when 0.
            /// </summary>
            private uint screenWidth;

            private uint screenHeight;

            private string locale;

            private string timeZone;

            private string appVersion;

            private string appBuild;

            private uint memoryMb;

            private uint coreCount;

            private uint batteryPercent;

            /// <summary>
            /// Stored as a raw 8-byte double under key 113 (field 14, 64-bit fixed: 14 &lt;&lt; 3 |
            /// 1).
            /// </summary>
            private double brightness;

            private string carrier;

            /// <summary>
            /// Field 16. The enum's members start at 1, so the readers preset Desktop instead of
            /// leaving 0.
            /// </summary>
            private PlatformKind platform;

            /// <summary>
            /// Field 17, written through CodedIo.WriteBool and read through CodedIo.ReadBool.
            /// </summary>
            private bool isRooted;

            /// <summary>
            /// Field 18, varint, read with ReadUInt32.
            /// </summary>
            private uint dpi;

            private string architecture;

            private string region;

            private string browser;

            /// <summary>
            /// Field 22, the last one, written after all the others.
            /// </summary>
            private uint sessionCount;

            public string Manufacturer
            {
                get { return this.manufacturer; }
                set { this.manufacturer = value; }
            }

            public string Model
            {
                get { return this.model; }
                set { this.model = value; }
            }

            public string OsName
            {
                get { return this.osName; }
                set { this.osName = value; }
            }

            public string OsVersion
            {
                get { return this.osVersion; }
                set { this.osVersion = value; }
            }

            public uint ScreenWidth
            {
                get { return this.screenWidth; }
                set { this.screenWidth = value; }
            }

            public uint ScreenHeight
            {
                get { return this.screenHeight; }
                set { this.screenHeight = value; }
            }

            public string Locale
            {
                get { return this.locale; }
                set { this.locale = value; }
            }

            public string TimeZone
            {
                get { return this.timeZone; }
                set { this.timeZone = value; }
            }

            public string AppVersion
            {
                get { return this.appVersion; }
                set { this.appVersion = value; }
            }

            public string AppBuild
            {
                get { return this.appBuild; }
                set { this.appBuild = value; }
            }

            public uint MemoryMb
            {
                get { return this.memoryMb; }
                set { this.memoryMb = value; }
            }

            public uint CoreCount
            {
                get { return this.coreCount; }
                set { this.coreCount = value; }
            }

            public uint BatteryPercent
            {
                get { return this.batteryPercent; }
                set { this.batteryPercent = value; }
            }

            public double Brightness
            {
                get { return this.brightness; }
                set { this.brightness = value; }
            }

            public string Carrier
            {
                get { return this.carrier; }
                set { this.carrier = value; }
            }

            public PlatformKind Platform
            {
                get { return this.platform; }
                set { this.platform = value; }
            }

            public bool IsRooted
            {
                get { return this.isRooted; }
                set { this.isRooted = value; }
            }

            public uint Dpi
            {
                get { return this.dpi; }
                set { this.dpi = value; }
            }

            public string Architecture
            {
                get { return this.architecture; }
                set { this.architecture = value; }
            }

            public string Region
            {
                get { return this.region; }
                set { this.region = value; }
            }

            public string Browser
            {
                get { return this.browser; }
                set { this.browser = value; }
            }

            public uint SessionCount
            {
                get { return this.sessionCount; }
                set { this.sessionCount = value; }
            }

            /// <summary>
            /// Factory set matching the other classes. Snapshot reads both device records only
            /// through the delimited form.
            /// </summary>
            public static DeviceInfo FromStream(Stream s)
            {
                DeviceInfo message = new DeviceInfo();
                MergeFrom(s, message);
                return message;
            }

            public static DeviceInfo FromDelimitedStream(Stream s)
            {
                DeviceInfo message = new DeviceInfo();
                MergeFromDelimited(s, message);
                return message;
            }

            public static DeviceInfo FromLimitedStream(Stream s, int length)
            {
                DeviceInfo message = new DeviceInfo();
                MergeFromLimited(s, length, message);
                return message;
            }

            public static DeviceInfo FromBytes(byte[] bytes)
            {
                DeviceInfo message = new DeviceInfo();
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            public static DeviceInfo MergeFromBytes(byte[] bytes, DeviceInfo message)
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    MergeFrom(ms, message);
                }

                return message;
            }

            /// <summary>
            /// Undelimited reader. Strings and numbers overwrite, and there are no nested records.
            /// The first switch handles one-byte keys; the second, on the decoded field number,
            /// handles fields 16 to 22 and throws on field 0.
            /// </summary>
            public static DeviceInfo MergeFrom(Stream s, DeviceInfo message)
            {
                BinaryReader reader = new BinaryReader(s);
                // Runs before any field is read, so input without field 16 yields Desktop. It also
                // runs when merging into an existing instance, so a Platform set earlier is reset
                // to Desktop unless the new input carries field 16.
                message.Platform = PlatformKind.Desktop;
                while (true)
                {
                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        break;
                    }

                    // These keys are fields 1 to 15. 113 is the only fixed 64-bit one
                    // (Brightness); the rest are varint or length-delimited.
                    switch (key)
                    {
                        case 10:
                            message.Manufacturer = CodedIo.ReadString(s);
                            continue;
                        case 18:
                            message.Model = CodedIo.ReadString(s);
                            continue;
                        case 26:
                            message.OsName = CodedIo.ReadString(s);
                            continue;
                        case 34:
                            message.OsVersion = CodedIo.ReadString(s);
                            continue;
                        case 40:
                            message.ScreenWidth = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.ScreenHeight = CodedIo.ReadUInt32(s);
                            continue;
                        case 58:
                            message.Locale = CodedIo.ReadString(s);
                            continue;
                        case 66:
                            message.TimeZone = CodedIo.ReadString(s);
                            continue;
                        case 74:
                            message.AppVersion = CodedIo.ReadString(s);
                            continue;
                        case 82:
                            message.AppBuild = CodedIo.ReadString(s);
                            continue;
                        case 88:
                            message.MemoryMb = CodedIo.ReadUInt32(s);
                            continue;
                        case 96:
                            message.CoreCount = CodedIo.ReadUInt32(s);
                            continue;
                        case 104:
                            message.BatteryPercent = CodedIo.ReadUInt32(s);
                            continue;
                        case 113:
                            message.Brightness = reader.ReadDouble();
                            continue;
                        case 122:
                            message.Carrier = CodedIo.ReadString(s);
                            continue;
                    }

                    // Bytes with the high bit set, such as the first byte of the field-16 key,
                    // arrive here. ReadTag reads the continuation byte and yields the field number
                    // and wire type.
                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    // Switching on the field number instead of the raw byte lets two-byte keys be
                    // matched. The wire type is checked before a value is parsed, so a value is
                    // parsed only when it has the expected type.
                    switch (tag.FieldNumber)
                    {
                        case 0:
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        case 16:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            // Platform is read as a 64-bit varint, narrowed to int and cast to
                            // PlatformKind without a range check.
                            message.Platform = (PlatformKind)(int)CodedIo.ReadUInt64(s);
                            continue;
                        case 17:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            // Field 17 is read with CodedIo.ReadBool, the counterpart of WriteBool
                            // in WriteTo.
                            message.IsRooted = CodedIo.ReadBool(s);
                            continue;
                        case 18:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.Dpi = CodedIo.ReadUInt32(s);
                            continue;
                        case 19:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Architecture = CodedIo.ReadString(s);
                            continue;
                        case 20:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Region = CodedIo.ReadString(s);
                            continue;
                        case 21:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Browser = CodedIo.ReadString(s);
                            continue;
                        case 22:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.SessionCount = CodedIo.ReadUInt32(s);
                            continue;
                    }

                    // Any other field number, of any wire type, is skipped.
                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Prefixed variant used by Snapshot for Device and BackupDevice. It presets Platform
            /// before reading the prefix.
            /// </summary>
            public static DeviceInfo MergeFromDelimited(Stream s, DeviceInfo message)
            {
                BinaryReader reader = new BinaryReader(s);
                message.Platform = PlatformKind.Desktop;
                // Example: at Position 0, a one-byte prefix of 60 leaves Position at 1, so the
                // record ends at 61.
                long length = CodedIo.ReadUInt32(s);
                length += s.Position;
                while (true)
                {
                    if (s.Position >= length)
                    {
                        if (s.Position == length)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 10:
                            message.Manufacturer = CodedIo.ReadString(s);
                            continue;
                        case 18:
                            message.Model = CodedIo.ReadString(s);
                            continue;
                        case 26:
                            message.OsName = CodedIo.ReadString(s);
                            continue;
                        case 34:
                            message.OsVersion = CodedIo.ReadString(s);
                            continue;
                        case 40:
                            message.ScreenWidth = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.ScreenHeight = CodedIo.ReadUInt32(s);
                            continue;
                        case 58:
                            message.Locale = CodedIo.ReadString(s);
                            continue;
                        case 66:
                            message.TimeZone = CodedIo.ReadString(s);
                            continue;
                        case 74:
                            message.AppVersion = CodedIo.ReadString(s);
                            continue;
                        case 82:
                            message.AppBuild = CodedIo.ReadString(s);
                            continue;
                        case 88:
                            message.MemoryMb = CodedIo.ReadUInt32(s);
                            continue;
                        case 96:
                            message.CoreCount = CodedIo.ReadUInt32(s);
                            continue;
                        case 104:
                            message.BatteryPercent = CodedIo.ReadUInt32(s);
                            continue;
                        case 113:
                            message.Brightness = reader.ReadDouble();
                            continue;
                        case 122:
                            message.Carrier = CodedIo.ReadString(s);
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    // Same second-stage dispatch as MergeFrom, for fields whose keys are longer
                    // than one byte.
                    switch (tag.FieldNumber)
                    {
                        case 0:
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        case 16:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.Platform = (PlatformKind)(int)CodedIo.ReadUInt64(s);
                            continue;
                        case 17:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.IsRooted = CodedIo.ReadBool(s);
                            continue;
                        case 18:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.Dpi = CodedIo.ReadUInt32(s);
                            continue;
                        case 19:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Architecture = CodedIo.ReadString(s);
                            continue;
                        case 20:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Region = CodedIo.ReadString(s);
                            continue;
                        case 21:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Browser = CodedIo.ReadString(s);
                            continue;
                        case 22:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.SessionCount = CodedIo.ReadUInt32(s);
                            continue;
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Explicit-length variant. It also presets Platform to Desktop.
            /// </summary>
            public static DeviceInfo MergeFromLimited(Stream s, int length, DeviceInfo message)
            {
                BinaryReader reader = new BinaryReader(s);
                message.Platform = PlatformKind.Desktop;
                long finalPosition = s.Position + length;
                while (true)
                {
                    if (s.Position >= finalPosition)
                    {
                        if (s.Position == finalPosition)
                        {
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException(Utilities.ErrorMessages.ReadPastEnd);
                        }
                    }

                    // End of stream before finalPosition means the caller's length was larger than
                    // the available data.
                    int key = s.ReadByte();
                    if (key == -1)
                    {
                        throw new EndOfStreamException();
                    }

                    switch (key)
                    {
                        case 10:
                            message.Manufacturer = CodedIo.ReadString(s);
                            continue;
                        case 18:
                            message.Model = CodedIo.ReadString(s);
                            continue;
                        case 26:
                            message.OsName = CodedIo.ReadString(s);
                            continue;
                        case 34:
                            message.OsVersion = CodedIo.ReadString(s);
                            continue;
                        case 40:
                            message.ScreenWidth = CodedIo.ReadUInt32(s);
                            continue;
                        case 48:
                            message.ScreenHeight = CodedIo.ReadUInt32(s);
                            continue;
                        case 58:
                            message.Locale = CodedIo.ReadString(s);
                            continue;
                        case 66:
                            message.TimeZone = CodedIo.ReadString(s);
                            continue;
                        case 74:
                            message.AppVersion = CodedIo.ReadString(s);
                            continue;
                        case 82:
                            message.AppBuild = CodedIo.ReadString(s);
                            continue;
                        case 88:
                            message.MemoryMb = CodedIo.ReadUInt32(s);
                            continue;
                        case 96:
                            message.CoreCount = CodedIo.ReadUInt32(s);
                            continue;
                        case 104:
                            message.BatteryPercent = CodedIo.ReadUInt32(s);
                            continue;
                        case 113:
                            message.Brightness = reader.ReadDouble();
                            continue;
                        case 122:
                            message.Carrier = CodedIo.ReadString(s);
                            continue;
                    }

                    FieldTag tag = CodedIo.ReadTag((byte)key, s);
                    // Field numbers 16 to 22 are matched here after the full key is decoded. Field
                    // 0 throws.
                    switch (tag.FieldNumber)
                    {
                        case 0:
                            throw new InvalidDataException(Utilities.ErrorMessages.InvalidFieldTag);
                        case 16:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.Platform = (PlatformKind)(int)CodedIo.ReadUInt64(s);
                            continue;
                        case 17:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.IsRooted = CodedIo.ReadBool(s);
                            continue;
                        case 18:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.Dpi = CodedIo.ReadUInt32(s);
                            continue;
                        case 19:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Architecture = CodedIo.ReadString(s);
                            continue;
                        case 20:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Region = CodedIo.ReadString(s);
                            continue;
                        case 21:
                            if (tag.WireType != WireType.LengthDelimited)
                            {
                                continue;
                            }

                            message.Browser = CodedIo.ReadString(s);
                            continue;
                        case 22:
                            if (tag.WireType != WireType.Varint)
                            {
                                continue;
                            }

                            message.SessionCount = CodedIo.ReadUInt32(s);
                            continue;
                    }

                    CodedIo.SkipField(s, tag);
                }

                return message;
            }

            /// <summary>
            /// Writes fields 1 to 22 in number order. Strings are written only when non-null.
            /// Numeric, boolean, double and enum members are written every time, so a default
            /// instance still writes screen size, memory, cores, battery, brightness, platform,
            /// rooted flag, dpi and session count.
            /// </summary>
            public static void WriteTo(Stream s, DeviceInfo message)
            {
                // BinaryWriter is used only for Brightness. It is not disposed, since that would
                // close s.
                BinaryWriter writer = new BinaryWriter(s);
                if (message.Manufacturer != null)
                {
                    s.WriteByte(10);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Manufacturer));
                }

                if (message.Model != null)
                {
                    s.WriteByte(18);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Model));
                }

                if (message.OsName != null)
                {
                    s.WriteByte(26);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.OsName));
                }

                if (message.OsVersion != null)
                {
                    s.WriteByte(34);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.OsVersion));
                }

                // Screen size is written even when 0, with one-byte keys 40 and 48.
                s.WriteByte(40);
                CodedIo.WriteUInt32(s, message.ScreenWidth);
                s.WriteByte(48);
                CodedIo.WriteUInt32(s, message.ScreenHeight);
                if (message.Locale != null)
                {
                    s.WriteByte(58);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Locale));
                }

                if (message.TimeZone != null)
                {
                    s.WriteByte(66);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.TimeZone));
                }

                if (message.AppVersion != null)
                {
                    s.WriteByte(74);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.AppVersion));
                }

                if (message.AppBuild != null)
                {
                    s.WriteByte(82);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.AppBuild));
                }

                // Memory, core count and battery use keys 88, 96 and 104 (fields 11 to 13, varint)
                // and are written every time.
                s.WriteByte(88);
                CodedIo.WriteUInt32(s, message.MemoryMb);
                s.WriteByte(96);
                CodedIo.WriteUInt32(s, message.CoreCount);
                s.WriteByte(104);
                CodedIo.WriteUInt32(s, message.BatteryPercent);
                // Key 113, then 8 raw bytes. MergeFrom reads them back with
                // BinaryReader.ReadDouble.
                s.WriteByte(113);
                writer.Write(message.Brightness);
                if (message.Carrier != null)
                {
                    s.WriteByte(122);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Carrier));
                }

                // From field 16 on, the key no longer fits in seven bits and is written as two
                // varint bytes. 128, 1 decodes to 0 + (1 << 7) = 128, which is 16 << 3 | 0: field
                // 16, varint. The later pairs follow the same rule, for example 154, 1 gives 26 +
                // 128 = 154, which is 19 << 3 | 2.
                s.Write(new byte[] {128, 1}, 0, 2);
                // Written as the enum's integer value, from Desktop = 1 to Console = 4.
                CodedIo.WriteUInt64(s, (ulong)message.Platform);
                s.Write(new byte[] {136, 1}, 0, 2);
                CodedIo.WriteBool(s, message.IsRooted);
                s.Write(new byte[] {144, 1}, 0, 2);
                CodedIo.WriteUInt32(s, message.Dpi);
                // Architecture, Region and Browser use two-byte length-delimited keys (fields 19
                // to 21) and are written only when non-null.
                if (message.Architecture != null)
                {
                    s.Write(new byte[] {154, 1}, 0, 2);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Architecture));
                }

                if (message.Region != null)
                {
                    s.Write(new byte[] {162, 1}, 0, 2);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Region));
                }

                if (message.Browser != null)
                {
                    s.Write(new byte[] {170, 1}, 0, 2);
                    CodedIo.WriteBytes(s, Encoding.UTF8.GetBytes(message.Browser));
                }

                // SessionCount is the last field: key 176, 1 gives 48 + 128 = 176, which is 22 <<
                // 3 | 0.
                s.Write(new byte[] {176, 1}, 0, 2);
                CodedIo.WriteUInt32(s, message.SessionCount);
            }

            public static byte[] ToBytes(DeviceInfo message)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    WriteTo(ms, message);
                    return ms.ToArray();
                }
            }

            /// <summary>
            /// Length-prefixed form read by MergeFromDelimited, which is how Snapshot reads both
            /// device records.
            /// </summary>
            public static void WriteDelimitedTo(Stream s, DeviceInfo message)
            {
                byte[] bytes = ToBytes(message);
                CodedIo.WriteUInt32(s, (uint)bytes.Length);
                s.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// Members start at 1. The readers preset Desktop, so absent platform data reads as
            /// Desktop.
            /// </summary>
            public enum PlatformKind
            {
                Desktop = 1,

                Mobile = 2,

                Tablet = 3,

                Console = 4
            }
        }
    }
}
