/*
 * Binary framing of a 6-byte header holding version, type and body length, followed by the body.
 * Senders build a HeartbeatPacket or GeneralPacket and call GetBytes. Receivers pass the header
 * bytes to Create, which checks the version, picks the subclass by type and records the length
 * read by ToInt. Reading the body that follows is left to the caller.
 */
using Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.MessageProtocol.MessagePacket
{
    /**
    * Packet with format:
    * +------------+-----------+------------+
    * | 1 byte     | 1 byte    | 4 byte     |
    * +------------+-----------+------------+
    * | version    |  type     | body length|
    * +-----------+------------+------------+
    * |             BODY CONTENT           |
    * +-----------+------------+-----------+
    * 
    */
    public abstract class BasePacket
    {
        private const int BUFFER_SIZE = 16384;

        public const int INT_SIZE = 32;

        public const int BYTE_SIZE = 8;

        public const int LONG_SIZE = 64;

        /// <summary>
        /// 6 bytes: 1 for the version, 1 for the type, and 32 / 8 = 4 for the length.
        /// </summary>
        public const int HEADER_LENGTH = 1 + 1 + BasePacket.INT_SIZE / BasePacket.BYTE_SIZE;

        /// <summary>
        /// 16384 × 16 × 16 = 4,194,304 bytes.
        /// </summary>
        public const int MAX_LENGTH = BasePacket.BUFFER_SIZE * 16 * 16;

        public const byte PACKET_FORMAT_VERSION = 1;

        public const byte TYPE_HEARTBEAT = 0;

        public const byte TYPE_GENERAL = 1;

        public byte version;

        public byte type;

        public int length;

        public byte[] body;

        public BasePacket(byte type)
        {
            this.version = BasePacket.PACKET_FORMAT_VERSION;
            this.type = type;
            this.length = 0;
        }

        public void setLength(int len)
        {
            this.length = len;
        }

        public override string ToString()
        {
            return "Packet [version = " + version + ", type = " + type + ", length = " + length + "]";
        }

        /**
       * Get the composition of packet with format:
       * +------------+-----------+------------+
       * | 1 byte     | 1 byte    | 4 byte     |
       * +------------+-----------+------------+
       * | version    |  type     | body length|
       * +-----------+------------+-----------+
       * +--------------------------+
       * |        body                  |
       * +--------------------------+
       */
        public byte[] GetBytes()
        {
            byte[] versionBytes = new byte[] { this.version };
            byte[] typeBytes = new byte[] { this.type };
            // Utils.toBytes sets the width and byte order of the length field. Create reads it
            // back with ToInt, low byte first, so the two must agree.
            byte[] lengthBytes = Utils.toBytes(this.length);
            byte[] headerBytes;
            // When length is above 0, body must be set or body.Length throws. With length 0 the
            // body is left off even if set.
            if (this.length > 0)
            {
                headerBytes = new byte[versionBytes.Length + typeBytes.Length + lengthBytes.Length + this.body.Length];
            }
            else
            {
                headerBytes = new byte[versionBytes.Length + typeBytes.Length + lengthBytes.Length];
            }

            headerBytes= CombineArray<byte>(versionBytes, typeBytes, lengthBytes);
            if (this.length > 0)
            {
                headerBytes = CombineArray<byte>(headerBytes, this.body);
            }
            return headerBytes;
        }

        /// <summary>
        /// Concatenates the arrays in argument order. A null inner array throws on arr.Length.
        /// </summary>
        public T[] CombineArray<T>(params T[][] para)
        {
            int totalLength = 0;
            List<T> list = new List<T>();

            foreach (T[] arr in para)
            {
                totalLength += arr.Length;
                foreach (T temp in arr)
                {
                    list.Add(temp);
                }
            }
            T[] result = new T[totalLength];

            list.CopyTo(result);
            return result;
        }

        /// <summary>
        /// Parses the header only. It returns null for a version other than 1 or a type other than
        /// 0 or 1, and it sets length without reading the body. Example: bytes 01 01 10 00 00 00
        /// give a GeneralPacket with length 16. The header needs at least 2 bytes.
        /// </summary>
        public static BasePacket Create(byte[] header)
        {
            byte version = header[0];
            if (version != BasePacket.PACKET_FORMAT_VERSION)
            {
                return null;
            }
            byte type = header[1];
            BasePacket packet = null;
            switch (type)
            {
                case BasePacket.TYPE_HEARTBEAT:
                    packet = new HeartbeatPacket();
                    break;
                case BasePacket.TYPE_GENERAL:
                    {
                        packet = new GeneralPacket();
                    }
                    break;
                default:
                    {
                        return null;
                    }
            }
            int length = BasePacket.ToInt(header, 2);
            packet.setLength(length);
            return packet;
        }

        /// <summary>
        /// Reads up to four bytes from start, low byte first, and stops early at the end of the
        /// buffer. Example: 00 01 00 00 gives 256. A last byte of 0x80 or more sets the sign bit
        /// and gives a negative value.
        /// </summary>
        public static int ToInt(byte[] buffer, int start)
        {
            int value = 0;
            int end = Math.Min(buffer.Length, start + BasePacket.INT_SIZE / BasePacket.BYTE_SIZE);
            int shift = 0;
            for (int i = start; i < end; i++)
            {
                value |= (buffer[i] & 0xff) << shift;
                shift += BasePacket.BYTE_SIZE;
            }
            return value;
        }

    }
}
