namespace ObtaTia.ObtaTia_XamlTypeInfo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    internal partial class XamlTypeInfoProvider
    {
        private object get_0_ApplicationViewModel_MenuNotificationVisibility(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.MenuNotificationVisibility;
        }
        private void set_0_ApplicationViewModel_MenuNotificationVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.MenuNotificationVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_1_ApplicationViewModel_UserNickName(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.UserNickName;
        }
        private void set_1_ApplicationViewModel_UserNickName(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.UserNickName = (string)Value;
        }

        private object get_2_ApplicationViewModel_UserIconIndex(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.UserIconIndex;
        }
        private void set_2_ApplicationViewModel_UserIconIndex(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.UserIconIndex = (int)Value;
        }

        private object get_3_ApplicationViewModel_UserIconUri(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.UserIconUri;
        }

        private object get_4_ApplicationViewModel_HadAgreedToPolicy(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.HadAgreedToPolicy;
        }
        private void set_4_ApplicationViewModel_HadAgreedToPolicy(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.HadAgreedToPolicy = (bool)Value;
        }

        private object get_5_ApplicationViewModel_IsLoading(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.IsLoading;
        }
        private void set_5_ApplicationViewModel_IsLoading(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.IsLoading = (bool)Value;
        }

        private object get_6_ApplicationViewModel_ReceivedPagenetworkTipString(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.ReceivedPagenetworkTipString;
        }
        private void set_6_ApplicationViewModel_ReceivedPagenetworkTipString(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.ReceivedPagenetworkTipString = (string)Value;
        }

        private object get_7_ApplicationViewModel_SendtoPagenetworkTipString(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.SendtoPagenetworkTipString;
        }
        private void set_7_ApplicationViewModel_SendtoPagenetworkTipString(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.SendtoPagenetworkTipString = (string)Value;
        }

        private object get_8_ApplicationViewModel_NetworkInterfaceNameString(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.NetworkInterfaceNameString;
        }
        private void set_8_ApplicationViewModel_NetworkInterfaceNameString(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.NetworkInterfaceNameString = (string)Value;
        }

        private object get_9_ApplicationViewModel_NetworkingStatus(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.NetworkingStatus;
        }
        private void set_9_ApplicationViewModel_NetworkingStatus(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.NetworkingStatus = (global::ObtaTia.ViewModel.NetworkingStatusEnum)Value;
        }

        private object get_10_ApplicationViewModel_CurrentConnectionProfile(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.CurrentConnectionProfile;
        }

        private object get_11_ApplicationViewModel_LocalHostInfo(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.LocalHostInfo;
        }
        private void set_11_ApplicationViewModel_LocalHostInfo(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.LocalHostInfo = (global::Windows.Networking.HostName)Value;
        }

        private object get_12_ApplicationViewModel_LocalAPTipVisibility(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.LocalAPTipVisibility;
        }

        private object get_13_ApplicationViewModel_TotalVideoSize(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.TotalVideoSize;
        }

        private object get_14_ApplicationViewModel_TotalMusicSize(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.TotalMusicSize;
        }

        private object get_15_ApplicationViewModel_TotalPictureSize(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.TotalPictureSize;
        }

        private object get_16_ApplicationViewModel_TotalFileSize(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.TotalFileSize;
        }

        private object get_17_ApplicationViewModel_TotalTransferSize(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.TotalTransferSize;
        }

        private object get_18_ApplicationViewModel_PicturesWallViaMobileData(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.PicturesWallViaMobileData;
        }
        private void set_18_ApplicationViewModel_PicturesWallViaMobileData(object instance, object Value)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            that.PicturesWallViaMobileData = (bool)Value;
        }

        private object get_19_ApplicationViewModel_ChosenItemList(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.ChosenItemList;
        }

        private object get_20_FileInfoModel_Identifier(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Identifier;
        }

        private object get_21_FileInfoModel_FileType(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FileType;
        }

        private object get_22_FileInfoModel_File(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.File;
        }

        private object get_23_FileInfoModel_FilePath(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FilePath;
        }

        private object get_24_FileInfoModel_FileMIME(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FileMIME;
        }

        private object get_25_FileInfoModel_FileSize(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FileSize;
        }

        private object get_26_FileInfoModel_FileSizeString(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FileSizeString;
        }

        private object get_27_FileInfoModel_FileExtension(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FileExtension;
        }

        private object get_28_FileInfoModel_Name(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Name;
        }

        private object get_29_FileInfoModel_DisplayName(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.DisplayName;
        }

        private object get_30_FileInfoModel_FolderPath(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.FolderPath;
        }

        private object get_31_FileInfoModel_HashCode(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.HashCode;
        }

        private object get_32_FileInfoModel_Artist(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Artist;
        }

        private object get_33_FileInfoModel_Album(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Album;
        }

        private object get_34_FileInfoModel_Duration(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Duration;
        }

        private object get_35_FileInfoModel_CreateTime(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.CreateTime;
        }

        private object get_36_FileInfoModel_Thumbnail(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.Thumbnail;
        }

        private object get_37_FileInfoModel_DefaultThumbnail(object instance)
        {
            global::ObtaTia.Model.FileInfoModel that = (global::ObtaTia.Model.FileInfoModel)instance;
            return that.DefaultThumbnail;
        }

        private object get_38_ApplicationViewModel_DebugModeVisibility(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.DebugModeVisibility;
        }

        private object get_39_ApplicationViewModel_BackKeyVisibility(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.BackKeyVisibility;
        }

        private object get_40_ApplicationViewModel_GoToStoreForFileCommand(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.GoToStoreForFileCommand;
        }

        private object get_41_ApplicationViewModel_GobackCommand(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.GobackCommand;
        }

        private object get_42_ApplicationViewModel_GotoQSGCommand(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.GotoQSGCommand;
        }

        private object get_43_ApplicationViewModel_GotoWiFiSettingCommand(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.GotoWiFiSettingCommand;
        }

        private object get_44_ApplicationViewModel_PlayFileItemCommand(object instance)
        {
            global::ObtaTia.ViewModel.ApplicationViewModel that = (global::ObtaTia.ViewModel.ApplicationViewModel)instance;
            return that.PlayFileItemCommand;
        }

        private object get_45_WallpaperViewModel_ImageList(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ImageList;
        }
        private void set_45_WallpaperViewModel_ImageList(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.ImageList = (global::System.Collections.Generic.IList<global::MediaWall.Models.WallpaperModel>)Value;
        }

        private object get_46_WallpaperModel_PreviewImagePath(object instance)
        {
            global::MediaWall.Models.WallpaperModel that = (global::MediaWall.Models.WallpaperModel)instance;
            return that.PreviewImagePath;
        }

        private object get_47_WallpaperModel_ImagePath(object instance)
        {
            global::MediaWall.Models.WallpaperModel that = (global::MediaWall.Models.WallpaperModel)instance;
            return that.ImagePath;
        }

        private object get_48_WallpaperViewModel_ImageListOnly3(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ImageListOnly3;
        }

        private object get_49_WallpaperViewModel_CategoryList(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.CategoryList;
        }
        private void set_49_WallpaperViewModel_CategoryList(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.CategoryList = (global::System.Collections.Generic.IList<global::MediaWall.Models.CategoryModel>)Value;
        }

        private object get_50_CategoryModel_DisplayName(object instance)
        {
            global::MediaWall.Models.CategoryModel that = (global::MediaWall.Models.CategoryModel)instance;
            return that.DisplayName;
        }

        private object get_51_CategoryModel_CoverPath(object instance)
        {
            global::MediaWall.Models.CategoryModel that = (global::MediaWall.Models.CategoryModel)instance;
            return that.CoverPath;
        }

        private object get_52_WallpaperViewModel_OpenItemCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.OpenItemCommand;
        }

        private object get_53_WallpaperViewModel_DownloadFileCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.DownloadFileCommand;
        }

        private object get_54_WallpaperViewModel_RequestItemsCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.RequestItemsCommand;
        }

        private object get_55_WallpaperViewModel_ShowCategoryCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ShowCategoryCommand;
        }

        private object get_56_WallpaperViewModel_ShowAllCategoryCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ShowAllCategoryCommand;
        }

        private object get_57_WallpaperViewModel_FirstLoadingItemsCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.FirstLoadingItemsCommand;
        }

        private object get_58_WallpaperViewModel_RequestAllContentCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.RequestAllContentCommand;
        }

        private object get_59_WallpaperViewModel_CategorySelectionChangedCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.CategorySelectionChangedCommand;
        }

        private object get_60_WallpaperViewModel_ReSearchMoreCommand(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ReSearchMoreCommand;
        }

        private object get_61_WallpaperViewModel_MaskPanelVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.MaskPanelVisibility;
        }
        private void set_61_WallpaperViewModel_MaskPanelVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.MaskPanelVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_62_WallpaperViewModel_LoadingMoreButtonVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.LoadingMoreButtonVisibility;
        }
        private void set_62_WallpaperViewModel_LoadingMoreButtonVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.LoadingMoreButtonVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_63_WallpaperViewModel_RefreshPanelVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.RefreshPanelVisibility;
        }
        private void set_63_WallpaperViewModel_RefreshPanelVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.RefreshPanelVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_64_WallpaperViewModel_ShowCategoryVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.ShowCategoryVisibility;
        }
        private void set_64_WallpaperViewModel_ShowCategoryVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.ShowCategoryVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_65_WallpaperViewModel_SearchMoreVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.SearchMoreVisibility;
        }

        private object get_66_WallpaperViewModel_SelectedIndex(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.SelectedIndex;
        }
        private void set_66_WallpaperViewModel_SelectedIndex(object instance, object Value)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            that.SelectedIndex = (int)Value;
        }

        private object get_67_WallpaperViewModel_DebugPanelVisibility(object instance)
        {
            global::ObtaTia.ViewModel.WallpaperViewModel that = (global::ObtaTia.ViewModel.WallpaperViewModel)instance;
            return that.DebugPanelVisibility;
        }

        private object get_68_Bootstrapper_ApiKey(object instance)
        {
            global::Yandex.Metrica.Bootstrapper that = (global::Yandex.Metrica.Bootstrapper)instance;
            return that.ApiKey;
        }
        private void set_68_Bootstrapper_ApiKey(object instance, object Value)
        {
            global::Yandex.Metrica.Bootstrapper that = (global::Yandex.Metrica.Bootstrapper)instance;
            that.ApiKey = (string)Value;
        }

        private object get_69_MainPageViewModel_NoticePanelVisibility(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.NoticePanelVisibility;
        }
        private void set_69_MainPageViewModel_NoticePanelVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            that.NoticePanelVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_70_MainPageViewModel_NoticeIconVisibility(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.NoticeIconVisibility;
        }

        private object get_71_MainPageViewModel_CommandBarVisibility(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.CommandBarVisibility;
        }
        private void set_71_MainPageViewModel_CommandBarVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            that.CommandBarVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_72_MainPageViewModel_PopularizeItems(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.PopularizeItems;
        }

        private object get_73_PopularizeItem_Id(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Id;
        }

        private object get_74_PopularizeItem_Name(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Name;
        }

        private object get_75_PopularizeItem_Desc(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Desc;
        }

        private object get_76_PopularizeItem_Review(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Review;
        }

        private object get_77_PopularizeItem_Rank(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Rank;
        }

        private object get_78_PopularizeItem_Uri(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Uri;
        }

        private object get_79_PopularizeItem_StoreType(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.StoreType;
        }

        private object get_80_PopularizeItem_StoreKind(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.StoreKind;
        }

        private object get_81_PopularizeItem_Thumbnail(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.Thumbnail;
        }
        private void set_81_PopularizeItem_Thumbnail(object instance, object Value)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            that.Thumbnail = (string)Value;
        }

        private object get_82_PopularizeItem_ThumbnailDownloaded(object instance)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            return that.ThumbnailDownloaded;
        }
        private void set_82_PopularizeItem_ThumbnailDownloaded(object instance, object Value)
        {
            global::ObtaTia.Model.PopularizeItem that = (global::ObtaTia.Model.PopularizeItem)instance;
            that.ThumbnailDownloaded = (bool)Value;
        }

        private object get_83_MainPageViewModel_PopularizeItemsOnly3(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.PopularizeItemsOnly3;
        }

        private object get_84_MainPageViewModel_PopularizePanelVisibility(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.PopularizePanelVisibility;
        }
        private void set_84_MainPageViewModel_PopularizePanelVisibility(object instance, object Value)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            that.PopularizePanelVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        private object get_85_MainPageViewModel_GeoPostion(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GeoPostion;
        }

        private object get_86_MainPageViewModel_GeoAddressString(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GeoAddressString;
        }

        private object get_87_MainPageViewModel_GeoInfoCount(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GeoInfoCount;
        }

        private object get_88_MainPageViewModel_GeoInfoVisibility(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GeoInfoVisibility;
        }

        private object get_89_MainPageViewModel_SelectedPivotItem(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.SelectedPivotItem;
        }
        private void set_89_MainPageViewModel_SelectedPivotItem(object instance, object Value)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            that.SelectedPivotItem = (global::Windows.UI.Xaml.Controls.PivotItem)Value;
        }

        private object get_90_MainPageViewModel_OnSendCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.OnSendCommand;
        }

        private object get_91_MainPageViewModel_OnReceiveCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.OnReceiveCommand;
        }

        private object get_92_MainPageViewModel_OnGotoWallCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.OnGotoWallCommand;
        }

        private object get_93_MainPageViewModel_MenuListCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.MenuListCommand;
        }

        private object get_94_MainPageViewModel_ViewHistoryCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.ViewHistoryCommand;
        }

        private object get_95_MainPageViewModel_SettingsCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.SettingsCommand;
        }

        private object get_96_MainPageViewModel_GotoAboutCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GotoAboutCommand;
        }

        private object get_97_MainPageViewModel_ChangeUserInfoCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.ChangeUserInfoCommand;
        }

        private object get_98_MainPageViewModel_GotoWiFiCommand(object instance)
        {
            global::ObtaTia.ViewModel.MainPageViewModel that = (global::ObtaTia.ViewModel.MainPageViewModel)instance;
            return that.GotoWiFiCommand;
        }
    }
}
