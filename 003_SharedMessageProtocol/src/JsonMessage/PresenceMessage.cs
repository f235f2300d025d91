/*
 * A presence announcement a device sends about itself. It holds the BaseMessage envelope plus user
 * name and icon, local IP and HTTP port, device and app details, and an optional status. Its
 * msg_type stays user_presence, which MessageFilter maps to USER_PRESENCE. The three-argument
 * constructor gathers these values from app settings, DeviceInfos and the local host name.
 */
using Shared.BaseClass;
using Shared.Utilities;
using Shared.Utilities.Network;
using System.Linq;
using System.Runtime.Serialization;

using Windows.Networking;

namespace Shared.MessageProtocol.JsonMessage
{
    public class PresenceMessage:BaseMessage         
    {

        /*
         * This message is used for mutlicast receive message
         * 
          user_presence: { 
              msg_id: "string", 
              msg_type: "user_presence", 
              msg_ver:4, 
              from : "string", 
              to: "",
              user_name : "string", 
              user_icon : 2, 
              ip : "string", 
              port: "string", 
              force_resend :false,
              presence: "bool"            
          } 
         */
        /*
         * This message is used for http:// <host>:/user/sync_onlineuser,
         * 
        {     "msg_id":"22fdb8d7-ae44-469b-9f0c-d169871becfb",
              "msg_type":"user_presence",
              "msg_ver":1,
              "from":"eff390f8-a186-445c-ad93-512dbbee7953",
              "to":"",
              "app_id":"com.evritra.anyshare",
              "app_ver":196,
              "os_ver":19,
              "os_type":"Android",
              "device_type":"Android",
              "device_category":"Phone",
              "screen_width":1024,
              "screen_height":720,
              "device_model":"Nexus 7",
              "release_channel":"EVRITRA",
              "extra_info":"{\"channel\":\"evritra\"}",
              "device_id":"DEFAULT user ID",
              "user_name":"DEFAULT user name",
              "user_icon":1 
          } 

         */


        private const string TAG = "PresenceMessage";

        /// <summary>
        /// Leaves every presence field at its default, though the envelope from BaseMessage is
        /// still filled.
        /// </summary>
        public PresenceMessage()
            : base()
        {
        }

       
        /// <summary>
        /// Presence is copied to presence and NeedResponse to force_response, and both default to
        /// false.
        /// </summary>
        public PresenceMessage(PresenceStatusModeEnum presenceStatus, bool Presence=false, bool NeedResponse = false):base()
        {
            this.presence = Presence;
            user_name = AppSettings.UserNickName; //DEFAULT user name";
            user_icon = AppSettings.UserIcon;
            HostName hostName = NetworkInfo.GetLocalHostName();
            // With no local host name, the IP is sent as an empty string.
            ip = hostName != null ? hostName.CanonicalName : string.Empty;  //"DEVICE_IP";
            // The advertised port is the fixed default HTTP server port, as a string.
            port = Consts.HTTP_SERVER_DEFALUT_PORT.ToString(); // "DEVICE_PORT";
            this.force_response = NeedResponse;
            os_type = DeviceInfos.Instance.OSType;
            // device_type repeats the OS type already put in os_type.
            device_type = DeviceInfos.Instance.OSType;
            device_category = DeviceInfos.Instance.DeviceCategory;
            screen_width = DeviceInfos.Instance.ScreenWidth;
            screen_height = DeviceInfos.Instance.ScreenHeight;
            device_model = DeviceInfos.Instance.DeviceModel;
            // app_id and release_channel are fixed strings, not read from settings.
            app_id = "com.evritra.anyshare.wp";
            app_ver = DeviceInfos.Instance.AppVer;
            os_ver = DeviceInfos.Instance.OSVer;
            release_channel = "DEFAULT";
            msg_type = "user_presence";

            // NONE leaves status null, which marks it for omission. Any other mode is sent as the
            // name its ToString gives.
            if (presenceStatus != PresenceStatusModeEnum.NONE)
            {
                status = presenceStatus.ToString();
            }
        }

        /// <summary>
        /// Declared without EmitDefaultValue = false, so a false value is not marked for omission.
        /// The same holds for force_response.
        /// </summary>
        [DataMember]
        public bool presence;

        [DataMember(EmitDefaultValue = false)]
        public string user_name;

        /// <summary>
        /// A value of 0 is marked for omission, as with the other int fields here.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int user_icon;

        [DataMember(EmitDefaultValue = false)]
        public string ip;

        [DataMember(EmitDefaultValue = false)]
        public string port;

        [DataMember]
        public bool force_response;

        [DataMember(EmitDefaultValue = false)]
        public string status;

        [DataMember(EmitDefaultValue = false)]
        public string app_id;

        [DataMember(EmitDefaultValue = false)]
        public int app_ver;

        [DataMember(EmitDefaultValue = false)]
        public int os_ver;

        [DataMember(EmitDefaultValue = false)]
        public string os_type;

        [DataMember(EmitDefaultValue = false)]
        public string device_category;

        [DataMember(EmitDefaultValue = false)]
        public int screen_width;

        [DataMember(EmitDefaultValue = false)]
        public int screen_height;

        [DataMember(EmitDefaultValue = false)]
        public string device_model;

        [DataMember(EmitDefaultValue = false)]
        public string release_channel;

        [DataMember(EmitDefaultValue = false)]
        public string extra_info;

        [DataMember(EmitDefaultValue = false)]
        public string device_type;
    }
}
