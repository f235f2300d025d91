/*
 * Wraps Yandex.Metrica calls behind fixed error and event names, so callers report a case by
 * calling one method. Error methods hand an exception to ReportError under a constant name. Event
 * methods build a small JSON string by hand, usually keyed by the region display name or by
 * transfer, OS and discovery values, and send it through the YandexReportUserEvent or
 * YandexReportAppEvent overloads at the end. Those overloads add a "User - " or "App - " prefix to
 * every name. Speed and stay-time numbers are first turned into text ranges, and the only state
 * kept is one shared GeographicRegion.
 */
using System;
using System.Collections.Generic;
using Shared.BaseClass;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Chat;
using Yandex.Metrica;
using Windows.Globalization;
using ObtaTia.Model;
using Shared.Utilities;
namespace ObtaTia.Utilities
{
    public static class StatisticAnalysisHelper
    {
        #region Exception
        /// <summary>
        /// The {0} placeholder is filled by Exception_Datebase_IOError with the database method
        /// name, so a call with "Insert" reports under "Exception_Datebase_Insert" and each method
        /// gets its own error name.
        /// </summary>
        private const string EXCEPTION_DATEBASE_IOERROR = "Exception_Datebase_{0}";
        private const string EXCEPTION_CLEAR_CACHE_FAILED = "Exception_Clear_Cache_Failed";
        private const string EXCEPTION_FILENAME_PATHERROR = "Exception_FileName_PathError";
        private const string EXCEPTION_LIST_VIEW_ITEM_TAPPED = "Exception_List_View_Item_Tapped";
        private const string EXCEPTION_ADD_TRANSFER_ITEM_FAILED = "Exception_Add_Transfer_Item_Failed";
        private const string EXCEPTION_HTTPSERVER_REPEAT_BINDING = "Exception_HttpServer_Repeat_Binding";
        private const string EXCEPTION_TRANSFERLIST_SCROLL_TO_ITEM_FAILED = "TransferList_Scroll_To_Item_Failed";
        private const string EXCEPTION_SUSPENSION_MANAGER_EXCEPTION = "Exception_Suspension_Manager_Exception";
        private const string EXCEPTION_GET_DEFAULT_STORAGE_FOLDER_ERROR = "Exception_Get_Default_Storage_Folder_Error";
        private const string EXCEPTION_USERMANAGEMENT_USEROFFLINE_FAILED = "Exception_UserManagement_UserOffline_Failed";
        private const string EXCEPTION_RECEIVED_CONTENT_ITEMS_MESSAGE_FROM_NULL_USER = "Exception_Received_Content_Items_Message_From_Null_User";
        private const string EXCEPTION_APP_PREVENTLOCKSCREEN_REQUESTACTIVE_FAILED = "Exception_App_PreventLockScreen_RequestActive_Failed";
        private const string EXCEPTION_APP_PREVENTLOCKSCREEN_REQUESTRELEASE_FAILED = "Exception_App_PreventLockScreen_RequestRelease_Failed";


        #region Event
        private const string EVENT_TRANSFER_CONNECTION_TRY = "Transfer_Connection_Try";
        private const string EVENT_TRANSFER_CONNECTION_SUCCESS = "Transfer_Connection_Success";
        private const string EVENT_TRANSFER_FILE_TYPE = "Transfer_File_Type";
        private const string EVENT_TRANSFER_RESULT_STATISTICS = "Transfer_Result_Statistics";
        private const string EVENT_TRANSFER_TYPE = "Transfer_Type";
        private const string EVENT_TRANSFER_OS_TYPE = "Transfer_OS_Type";
        private const string EVENT_TRANSFER_DISCOVERY_TYPE = "Transfer_Discovery_Type";
        private const string EVENT_SSIDHELPER_DECODE_FAILED = "SSIDHelper_Decode_Failed";
        private const string EVENT_Wallpapper_View = "Wallpapper_View";
        private const string EVENT_Wallpapper_Download_Sucessful = "Wallpapper_Download_Sucessful";
        /// <summary>
        /// The value ends with a space, and that space is sent as part of the event name "User -
        /// Wallpapper_Download_Failed ".
        /// </summary>
        private const string EVENT_Wallpapper_Download_Failed = "Wallpapper_Download_Failed ";
        #endregion

        #region Analytic
        private const string UMENG_TRANSFER_INFO_COLLECTION = "Transfer_Info_Collection";
        #endregion

        #endregion

        #region YandexMatrica
        private const string YANDEX_CONNECTION_SEND_TRY = "Connection_Send_Try";
        private const string YANDEX_CONNECTION_SEND_SUCCESS = "Connection_Send_Success";
        private const string YANDEX_CONNECTION_RECEIVE_TRY = "Connection_Receive_Try";
        private const string YANDEX_CONNECTION_RECEIVE_SUCCESS = "Connection_Receive_Success";        
        private const string YANDEX_ONE_CLICK_LOCK = "One_Click_Lock";
        private const string YANDEX_NOT_START_A_SESSION_OF_TRANSFERING = "Not_Start_A_Session_of_Transfering";
        #endregion

        #region Exceptions
        /// <summary>
        /// Only this method and Exception_Suspension_Manager_Exception drop a null exception
        /// without reporting; the other error methods pass ex to ReportError as given.
        /// </summary>
        public static void Exception_HttpServer_Repeat_Binding(Exception ex)
        {
            if (null == ex) return;
            YandexMetrica.ReportError(EXCEPTION_HTTPSERVER_REPEAT_BINDING, ex);
        }

        public static void Exception_Suspension_Manager_Exception(Exception ex)
        {
            if (null == ex) return;
            YandexMetrica.ReportError(EXCEPTION_SUSPENSION_MANAGER_EXCEPTION, ex);
        }

        public static void Exception_App_PreventLockScreen_RequestActive_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_APP_PREVENTLOCKSCREEN_REQUESTACTIVE_FAILED, ex);
        }

        public static void Exception_App_PreventLockScreen_RequestRelease_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_APP_PREVENTLOCKSCREEN_REQUESTRELEASE_FAILED, ex);
        }

        public static void Exception_TransferList_Scroll_To_Item_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_TRANSFERLIST_SCROLL_TO_ITEM_FAILED, ex);
        }

        public static void Exception_UserManagement_UserOffline_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_USERMANAGEMENT_USEROFFLINE_FAILED, ex);
        }

        public static void Exception_Get_Default_Storage_Folder_Error(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_GET_DEFAULT_STORAGE_FOLDER_ERROR, ex);
        }

        public static void Exception_Received_Content_Items_Message_From_Null_User(string userId, string message)
        {
            // Nothing is thrown here: the NullReferenceException is built only to carry the data,
            // with userId as its message and the received message wrapped as the inner exception,
            // so both appear in one report.
            YandexMetrica.ReportError(EXCEPTION_RECEIVED_CONTENT_ITEMS_MESSAGE_FROM_NULL_USER, new NullReferenceException(userId, new Exception(message)));
        }

        public static void Exception_List_View_Item_Tapped(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_LIST_VIEW_ITEM_TAPPED, ex);
        }

        public static void Exception_AddTransferItem_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_ADD_TRANSFER_ITEM_FAILED, ex);
        }

        public static void Exception_Datebase_IOError(string datebaseMethod, Exception ex)
        {
            YandexMetrica.ReportError(string.Format(EXCEPTION_DATEBASE_IOERROR, datebaseMethod), ex);
        }

        public static void Exception_Clear_Cache_Failed(Exception ex)
        {
            YandexMetrica.ReportError(EXCEPTION_CLEAR_CACHE_FAILED, ex);
        }

        public static void Event_Report_SSIDHelper_Decode_Failed(string SSID,Exception ex)
        {
            // Nothing is reported when the SSID is empty or only whitespace, or when there is no
            // exception, since the payload needs both.
            if (string.IsNullOrEmpty(SSID.Trim()) || null == ex)
            {
                return;
            }

            // Sent as an App event rather than a User event; the exception message is the key and
            // the SSID the value, e.g. {"bad data":"Net1"}.
            YandexReportAppEvent(EVENT_SSIDHELPER_DECODE_FAILED, new Dictionary<string, string> { { ex.Message, SSID } });
        }
        #endregion

        /// <summary>
        /// 上报传输过程
        /// </summary>
        /// <param name="osType">传出(侦听）设备类型</param>
        /// <param name="tType">传输类型</param>
        /// <param name="dType">发现模式</param>
        public static void Event_Report_Transmission_Info(string osType, TransferTypeEnum tType, DiscoveryModeEnum dType)
        {
            var infomation = string.Empty;
            var curOS = osType.ToUpper();
            var curTransfer = tType.ToString().ToUpper();
            var curDiscovery = dType.ToString().ToUpper();
            // The same three values go out as three events, each nesting them in a different order
            // so they can be grouped by OS, by discovery mode or by transfer type; with OS "X",
            // transfer "T" and discovery "D" the payloads are {"X":"D"}, {"D":{"T":"X"}} and
            // {"T":{"X":"D"}}.
            infomation = string.Format("{{\"{0}\":\"{1}\"}}", curOS, curDiscovery);
            YandexReportUserEvent(EVENT_TRANSFER_OS_TYPE, infomation);
            // The outer {1} is left unquoted because the inner string is already a JSON object.
            infomation = string.Format("{{\"{0}\":{1}}}", curDiscovery, string.Format("{{\"{0}\":\"{1}\"}}", curTransfer, curOS));
            YandexReportUserEvent(EVENT_TRANSFER_DISCOVERY_TYPE, infomation);
            infomation = string.Format("{{\"{0}\":{1}}}", curTransfer, string.Format("{{\"{0}\":\"{1}\"}}", curOS, curDiscovery));
            YandexReportUserEvent(EVENT_TRANSFER_TYPE, infomation);
          
        }

        /// <summary>
        /// 上报尝试建立传输连接
        /// </summary>
        /// <param name="tType">传输类型</param>
        public static void Event_Report_Transfer_Connection_Try(TransferTypeEnum tType)
        {
            // The JSON text is passed as the event name, not as a payload, so the reported name is
            // itself e.g. User - {"Transfer_Connection_Try":"T"} with the enum member's name as T;
            // the Success method below does the same.
            YandexReportUserEvent(string.Format("{{\"{0}\":\"{1}\"}}", EVENT_TRANSFER_CONNECTION_TRY, tType));
        }

        public static void Event_Report_Transfer_Connection_Success(TransferTypeEnum tType)
        {
            YandexReportUserEvent(string.Format("{{\"{0}\":\"{1}\"}}", EVENT_TRANSFER_CONNECTION_SUCCESS, tType));
        }

        
        /// <summary>
        /// 上传 发送或者接受的文件类型（图片，音乐，视频）
        /// </summary>
        /// <param name="message"></param>
        public static void Event_Report_Transmission_Item_Info(string message)
        {
            YandexReportUserEvent(EVENT_TRANSFER_FILE_TYPE, message);
        }

        public static void Yandex_Repert_Not_Start_A_Session_of_Transfering()
        {
            YandexReportUserEvent(YANDEX_NOT_START_A_SESSION_OF_TRANSFERING);
        }

        public static void Yandex_Repert_Wallpapper_View()
        {
            YandexReportUserEvent(EVENT_Wallpapper_View);            
        }

        public static void Yandex_Repert_Wallpapper_Download_Sucessful()
        {
            YandexReportUserEvent(EVENT_Wallpapper_Download_Sucessful);
        }

        public static void Yandex_Repert_Wallpapper_Download_Failed()
        {
            YandexReportUserEvent(EVENT_Wallpapper_Download_Failed);
        }

        public static void Event_Report_Wallpapper_Category_Selection(string category)
        {
            // Uses the shared region field declared under Report instead of a new
            // GeographicRegion; the payload is {"<region name>":"<category>"}.
            var infomation = string.Format("{{\"{0}\":\"{1}\"}}",region.DisplayName,category);
            YandexReportUserEvent("Wallpapper_Category_Selection", infomation);
        }

        public static void Event_Report_Wallpapper_Loading_Count(string londingCount)
        {
            // The count becomes the key with a fixed value of "1", so count "20" gives {"20":"1"}.
            YandexReportUserEvent("Wallpapper_Loading_Count", string.Format("{{\"{0}\":\"{1}\"}}", londingCount.ToString(), "1"));
        }

        #region GEO
        public static void Yandex_Repert_GEO_Getpoint_Try()
        {
            // All four GEO methods share the event name GEO_Infomation and differ only in the step
            // key, e.g. {"Getpoint_Try":"<region name>"}.
            YandexReportUserEvent("GEO_Infomation", string.Format("{{\"{0}\":\"{1}\"}}", "Getpoint_Try", region.DisplayName));
        }

        public static void Yandex_Repert_GEO_Getpoint_Successful()
        {
            YandexReportUserEvent("GEO_Infomation", string.Format("{{\"{0}\":\"{1}\"}}", "Getpoint_Successful", region.DisplayName));
        }

        public static void Yandex_Repert_GEO_Getcode_Try()
        {
            YandexReportUserEvent("GEO_Infomation", string.Format("{{\"{0}\":\"{1}\"}}", "Getcode_Try", region.DisplayName));
        }

        public static void Yandex_Repert_GEO_Getcode_Successful()
        {
            YandexReportUserEvent("GEO_Infomation", string.Format("{{\"{0}\":\"{1}\"}}", "Getcode_Successful", region.DisplayName));
        }

        #endregion

        public static void Event_Report_Popularization_Item_View(PopularizeItem item)
        {
            // A new GeographicRegion is made on each call, taking the user's home region; the
            // payload is {"<region>":{"<StoreType>":"<StoreKind>"}}.
            GeographicRegion geographicRegion = new GeographicRegion();
            var infomation = string.Format("{{\"{0}\":{1}}}", geographicRegion.DisplayName, string.Format("{{\"{0}\":\"{1}\"}}", item.StoreType, item.StoreKind));
            YandexReportUserEvent("Popularization_Item_View", infomation);
        }

        public static void Event_Report_Transmission_Speed(double speed)
        {
            var speedRange = string.Empty;
            // Speed is compared in bytes with 1024 per KB, and the first range it fits wins, so
            // anything up to 1024, including zero or a negative value, is reported as below 1KB;
            // e.g. 300000 is above 200*1024 = 204800 and at most 409600, so it becomes " 200KB -
            // 400KB ".
            if(speed <= 1024)
            {
                speedRange =" < 1KB";
            }
            else if (speed > 0 && speed <= 200 * 1024)               
            {
                speedRange = " 1KB - 200KB ";
            }
            else if (speed > 200 * 1024 && speed <= 400 * 1024)
            {
                speedRange = " 200KB - 400KB ";
            }
            else if (speed > 400 * 1024 && speed <= 600 * 1024)
            {
                speedRange = " 400KB - 600KB ";
            }
            else if (speed > 600 * 1024 && speed <= 800 * 1024)
            {
                speedRange = " 600KB - 800KB ";
            }
            else if (speed > 800 * 1024 && speed <= 1024 * 1024)
            {
                speedRange = " 800KB - 1MB ";
            }
            else if (speed > 1024 * 1024 && speed <= 2048 * 1024)
            {
                speedRange = " 1MB - 2MB ";
            }
            else if (speed > 2048 * 1024 && speed <= 3072 * 1024)
            {
                speedRange = " 2MB - 3MB ";
            }
            else if (speed > 3072 * 1024 && speed <= 4096 * 1024)
            {
                speedRange = " 3MB - 4MB ";
            }
            else if (speed > 4096 * 1024 && speed <= 5120 * 1024)
            {
                speedRange = " 4MB - 5MB ";
            }
            else if (speed > 5120 * 1024 && speed <= 6144 * 1024)
            {
                speedRange = " 5MB - 6MB ";
            }
            else if (speed > 6144 * 1024 && speed <= 7168 * 1024)
            {
                speedRange = " 6MB - 7MB ";
            }
            else if (speed > 7168 * 1024 && speed <= 8192 * 1024)
            {
                speedRange = " 7MB - 8MB ";
            }
            else if (speed > 8192 * 1024 && speed <= 9216 * 1024)
            {
                speedRange = " 8MB - 9MB ";
            }
            else if (speed > 0 && speed <= 10240 * 1024)
            {
                // Reached only for values above 9216*1024, since every lower value matched an
                // earlier branch, so the speed > 0 test never decides here.
                speedRange = " 9MB - 10MB ";
            }
            else
            {
                // Above 10240*1024 the label comes from Utils.AdjustedFileSize: it keeps the part
                // before the first "." and the last two characters, joined after " > ".
                var speedString = Utils.AdjustedFileSize(speed);
                speedRange = string.Format(" > {0}{1}", speedString.Substring(0, speedString.IndexOf(".")), speedString.Substring(speedString.Length - 2));
            }

            // The range is reported per region as {"<region name>":"<range>"}.
            GeographicRegion geographicRegion = new GeographicRegion();
            var infomation = string.Format("{{\"{0}\":\"{1}\"}}", geographicRegion.DisplayName, speedRange);
            YandexReportUserEvent("Transmission_Speed", infomation); 
        }

        public static void Event_Report_SearchMore_StayTime(double seconds)
        {
            var stayRange = string.Empty;
            // Seconds are bucketed the same way: 90 fails the first two tests and lands in 60 < s
            // <= 120, giving " 1m - 2m "; anything above 600 is " > 10m" and anything up to 30,
            // zero included, is " < 30s".
            if(seconds <= 30)
            {
                stayRange = " < 30s";
            }
            else if (seconds > 30 && seconds <= 60)
            {
                stayRange = " 30s - 60s ";
            }
            else if (seconds > 60 && seconds <= 120)
            {
                stayRange = " 1m - 2m ";
            }
            else if (seconds > 120 && seconds <= 300)
            {
                stayRange = " 2m - 5m ";
            }
            else if (seconds > 300 && seconds <= 600)
            {
                stayRange = " 5m - 10m ";
            }
            else
            {
                stayRange = " > 10m";
            }

            GeographicRegion geographicRegion = new GeographicRegion();
            var infomation = string.Format("{{\"{0}\":\"{1}\"}}", geographicRegion.DisplayName, stayRange);
            YandexReportUserEvent("SearchMore_Stay_Time", infomation);
        }

        #region Report

        /// <summary>
        /// Created once when the class is first initialized and reused by the GEO and wallpaper
        /// category events, with the user's home region from the default constructor; the speed,
        /// stay-time and popularization methods build their own instance on every call instead.
        /// </summary>
        static private GeographicRegion region = new GeographicRegion();
        /// <summary>
        /// Every user event is prefixed "User - ", so YandexReportUserEvent("Wallpapper_View")
        /// reports "User - Wallpapper_View"; the three overloads differ only in sending no payload,
        /// a JSON string or a dictionary.
        /// </summary>
        public static void YandexReportUserEvent(string eventName)
        {
            YandexMetrica.ReportEvent(string.Format("User - {0}", eventName));
        }

        public static void YandexReportUserEvent(string eventName, string jsonString) 
        {
            YandexMetrica.ReportEvent(string.Format("User - {0}", eventName), jsonString);
        }

        public static void YandexReportUserEvent(string eventName, System.Collections.IDictionary infoDictionary) 
        {
            YandexMetrica.ReportEvent(string.Format("User - {0}", eventName), infoDictionary);
        }

        /// <summary>
        /// App events get the "App - " prefix, which keeps them apart from user events with the
        /// same base name.
        /// </summary>
        public static void YandexReportAppEvent(string eventName, string jsonString)
        {
            YandexMetrica.ReportEvent(string.Format("App - {0}", eventName), jsonString);
        }

        public static void YandexReportAppEvent(string eventName, System.Collections.IDictionary infoDictionary)
        {
            YandexMetrica.ReportEvent(string.Format("App - {0}", eventName), infoDictionary);
        }
        #endregion
    }
}
