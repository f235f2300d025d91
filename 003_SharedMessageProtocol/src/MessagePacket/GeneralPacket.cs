/*
 * A packet of type TYPE_GENERAL carrying a UTF-8 body. The string constructor and SetBody both
 * keep length equal to the body's byte count, which GetBytes relies on to append the body.
 */
using Shared.Utilities;
using System;
using System.Text;

namespace Shared.MessageProtocol.MessagePacket
{
    public class GeneralPacket:BasePacket
    {
        private const string TAG = "GeneralPacket";

        public GeneralPacket() : base(BasePacket.TYPE_GENERAL)
        {
        }

        public GeneralPacket(string data) : base(BasePacket.TYPE_GENERAL)
        {
            try
            {
                byte[] bin = Encoding.UTF8.GetBytes(data);
                this.body = bin;
                length = bin.Length;
            }
            catch (Exception e)
            {
                // On failure body stays null and length stays 0, so GetBytes emits a header only.
                Logger.W(TAG, e.Message);
            }
        }

        public void SetBody(byte[] body)
        {
            // A null body throws here before anything is assigned.
            length= body.Length;
            this.body = body;
        }

        public byte[] getBody()
        {
            return this.body;
        }

        public string getBodyAsString()
        {
            try
            {
                return Encoding.UTF8.GetString(this.body, 0, this.body.Length);
            }
            catch (Exception unsupportedEncodingException)
            {
                Logger.W(TAG, "Unsupported Encoding Exception...", unsupportedEncodingException);
            }
            // Returned when decoding fails, including for a null body, so ToString still works.
            return "Error";
        }

        public override string ToString()
        {
            return "GeneralPacket [type = " + type + ", length = " + length + ", body = " + this.getBodyAsString() + "]";
        }

    }
}
