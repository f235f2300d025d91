using System.Runtime.Serialization;
using Shared.BaseClass;

namespace Shared.MessageProtocol.JsonMessage.MessageBody
{
    [DataContract]
    public class NorvoMexemMessageBody 
    {
        /*
         * {
            "record_id": "string",
            "record_type": 0,
            "description": {
                "des_message": "string"
            },
            "type": "file",
            "id": "string",
            "ver": 4,
            "mimetype": "string",
            "name": "string",
            "filepath": "string",
            "filesize": 10,
            "autoopen": false,
            "has_thumbnail": false,
            "cookie": "string"
            }
         */
        private const string TAG = "NorvoMexemMessageBody";
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string record_id;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int record_type;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public DesccriptionMessage description;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        //MIME, application/x-java-archive|application/vnd.ms-excel
        public string mimetype;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public bool autoopen;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string cookie;
         [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public bool has_item;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string type;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string id;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string ver;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string name;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string filepath;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public long filesize;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public bool has_thumbnail;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string sender;
        /*
         * Note for file type:
         * mimetype: If android file send to win8, need fill.  Sender/Receiver need fill.
         * rawfilename: If android file send to win8, need fill.  Sender fill.
         * rawfile_ext: If android file send to win8, need fill.  Sender fill.
         */
        [DataMember(EmitDefaultValue = false,IsRequired=false)]
        public string rawfilename;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
	    public string rawfile_ext;

        /*For subtype application=apk,anproj,winproj */
        [DataMember(EmitDefaultValue = false,IsRequired=false)]
        public string subtype;

        /// <summary>
        ///photo, music, video is id as name, "IMG" + id,"AUD" + id, "VID" + id, Receiver need this .
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string filename;

        //sensor need url; msg type = location
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string url;

        //sms need tel_number 
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int tel_tag;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string tel_number;

        //contact need tel_number, tel_tag, contactid, contact_name
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int contactid;

        // name: contains name & nickname, 
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string contact_name;

        //For application type expand
        //type = "package"
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string packagename;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int versioncode;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string versionname;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string app_name;

        //For photo album
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int albumid;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string albumname;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int photoid;

        //For music duration
        [DataMember(IsRequired = false)]
        public long duration;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string artist;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string album;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public int musicid;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string showname;
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public long last_time;
    }
    public class DesccriptionMessage
    {
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string des_message;
    }
}
