#pragma warning disable 1591

namespace ObtaTia.ObtaTia_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType xamlType = null;
            global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];

            switch (typeIndex)
            {

            case 0:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_0_ApplicationViewModel;
                userType.AddMemberName("MenuNotificationVisibility");
                userType.AddMemberName("UserNickName");
                userType.AddMemberName("UserIconIndex");
                userType.AddMemberName("UserIconUri");
                userType.AddMemberName("HadAgreedToPolicy");
                userType.AddMemberName("IsLoading");
                userType.AddMemberName("ReceivedPagenetworkTipString");
                userType.AddMemberName("SendtoPagenetworkTipString");
                userType.AddMemberName("NetworkInterfaceNameString");
                userType.AddMemberName("NetworkingStatus");
                userType.AddMemberName("CurrentConnectionProfile");
                userType.AddMemberName("LocalHostInfo");
                userType.AddMemberName("LocalAPTipVisibility");
                userType.AddMemberName("TotalVideoSize");
                userType.AddMemberName("TotalMusicSize");
                userType.AddMemberName("TotalPictureSize");
                userType.AddMemberName("TotalFileSize");
                userType.AddMemberName("TotalTransferSize");
                userType.AddMemberName("PicturesWallViaMobileData");
                userType.AddMemberName("ChosenItemList");
                userType.AddMemberName("DebugModeVisibility");
                userType.AddMemberName("BackKeyVisibility");
                userType.AddMemberName("GoToStoreForFileCommand");
                userType.AddMemberName("GobackCommand");
                userType.AddMemberName("GotoQSGCommand");
                userType.AddMemberName("GotoWiFiSettingCommand");
                userType.AddMemberName("PlayFileItemCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 1:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_1_Notifier;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 2:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 3:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 4:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 5:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 6:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 7:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 8:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("None", ObtaTia.ViewModel.NetworkingStatusEnum.None);
                userType.AddEnumValue("Disable", ObtaTia.ViewModel.NetworkingStatusEnum.Disable);
                userType.AddEnumValue("Disconnected", ObtaTia.ViewModel.NetworkingStatusEnum.Disconnected);
                userType.AddEnumValue("Connecting", ObtaTia.ViewModel.NetworkingStatusEnum.Connecting);
                userType.AddEnumValue("Connected", ObtaTia.ViewModel.NetworkingStatusEnum.Connected);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 9:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                xamlType = userType;
                break;

            case 10:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                xamlType = userType;
                break;

            case 11:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 12:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 13:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.CollectionAdd = VectorAdd_13_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 14:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.AddMemberName("Identifier");
                userType.AddMemberName("FileType");
                userType.AddMemberName("File");
                userType.AddMemberName("FilePath");
                userType.AddMemberName("FileMIME");
                userType.AddMemberName("FileSize");
                userType.AddMemberName("FileSizeString");
                userType.AddMemberName("FileExtension");
                userType.AddMemberName("Name");
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("FolderPath");
                userType.AddMemberName("HashCode");
                userType.AddMemberName("Artist");
                userType.AddMemberName("Album");
                userType.AddMemberName("Duration");
                userType.AddMemberName("CreateTime");
                userType.AddMemberName("Thumbnail");
                userType.AddMemberName("DefaultThumbnail");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 15:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Photo", Shared.BaseClass.FileTypeEnum.Photo);
                userType.AddEnumValue("Music", Shared.BaseClass.FileTypeEnum.Music);
                userType.AddEnumValue("Video", Shared.BaseClass.FileTypeEnum.Video);
                userType.AddEnumValue("File", Shared.BaseClass.FileTypeEnum.File);
                xamlType = userType;
                break;

            case 16:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("DisplayType");
                userType.AddMemberName("FolderRelativeId");
                userType.AddMemberName("Properties");
                userType.AddMemberName("ContentType");
                userType.AddMemberName("FileType");
                userType.AddMemberName("Attributes");
                userType.AddMemberName("DateCreated");
                userType.AddMemberName("Name");
                userType.AddMemberName("Path");
                xamlType = userType;
                break;

            case 17:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 18:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 19:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 20:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 21:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_21_WallpaperViewModel;
                userType.AddMemberName("ImageList");
                userType.AddMemberName("ImageListOnly3");
                userType.AddMemberName("CategoryList");
                userType.AddMemberName("OpenItemCommand");
                userType.AddMemberName("DownloadFileCommand");
                userType.AddMemberName("RequestItemsCommand");
                userType.AddMemberName("ShowCategoryCommand");
                userType.AddMemberName("ShowAllCategoryCommand");
                userType.AddMemberName("FirstLoadingItemsCommand");
                userType.AddMemberName("RequestAllContentCommand");
                userType.AddMemberName("CategorySelectionChangedCommand");
                userType.AddMemberName("ReSearchMoreCommand");
                userType.AddMemberName("MaskPanelVisibility");
                userType.AddMemberName("LoadingMoreButtonVisibility");
                userType.AddMemberName("RefreshPanelVisibility");
                userType.AddMemberName("ShowCategoryVisibility");
                userType.AddMemberName("SearchMoreVisibility");
                userType.AddMemberName("SelectedIndex");
                userType.AddMemberName("DebugPanelVisibility");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 22:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.CollectionAdd = VectorAdd_22_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 23:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_23_WallpaperModel;
                userType.AddMemberName("PreviewImagePath");
                userType.AddMemberName("ImagePath");
                xamlType = userType;
                break;

            case 24:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 25:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.CollectionAdd = VectorAdd_25_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 26:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_26_CategoryModel;
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("CoverPath");
                xamlType = userType;
                break;

            case 27:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_27_UserIconConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 28:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_28_Bootstrapper;
                userType.AddMemberName("ApiKey");
                xamlType = userType;
                break;

            case 29:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_29_MainPageViewModel;
                userType.AddMemberName("NoticePanelVisibility");
                userType.AddMemberName("NoticeIconVisibility");
                userType.AddMemberName("CommandBarVisibility");
                userType.AddMemberName("PopularizeItems");
                userType.AddMemberName("PopularizeItemsOnly3");
                userType.AddMemberName("PopularizePanelVisibility");
                userType.AddMemberName("GeoPostion");
                userType.AddMemberName("GeoAddressString");
                userType.AddMemberName("GeoInfoCount");
                userType.AddMemberName("GeoInfoVisibility");
                userType.AddMemberName("SelectedPivotItem");
                userType.AddMemberName("OnSendCommand");
                userType.AddMemberName("OnReceiveCommand");
                userType.AddMemberName("OnGotoWallCommand");
                userType.AddMemberName("MenuListCommand");
                userType.AddMemberName("ViewHistoryCommand");
                userType.AddMemberName("SettingsCommand");
                userType.AddMemberName("GotoAboutCommand");
                userType.AddMemberName("ChangeUserInfoCommand");
                userType.AddMemberName("GotoWiFiCommand");
                userType.AddMemberName("GeoInfoTappedCommand");
                userType.AddMemberName("PopularizationTapCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 30:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.CollectionAdd = VectorAdd_30_List;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 31:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_31_PopularizeItem;
                userType.AddMemberName("Id");
                userType.AddMemberName("Name");
                userType.AddMemberName("Desc");
                userType.AddMemberName("Review");
                userType.AddMemberName("Rank");
                userType.AddMemberName("Uri");
                userType.AddMemberName("StoreType");
                userType.AddMemberName("StoreKind");
                userType.AddMemberName("Thumbnail");
                userType.AddMemberName("ThumbnailDownloaded");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 32:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 33:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 34:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 35:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 36:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_36_AboutViewModel;
                userType.AddMemberName("AppVer");
                userType.AddMemberName("QQButtonVisibility");
                userType.AddMemberName("WeiboCommand");
                userType.AddMemberName("FacebookCommand");
                userType.AddMemberName("TwitterCommand");
                userType.AddMemberName("OpenHomePageCommand");
                userType.AddMemberName("OpenEmailCommand");
                userType.AddMemberName("CheckVerCommand");
                userType.AddMemberName("MarketplaceReviewCommand");
                userType.AddMemberName("PrivacyPolicyCommand");
                userType.AddMemberName("OpenFeedbackCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 37:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_37_NetworkingStatusToVisibilityReverseConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 38:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_38_NetworkingStatusToVisibilityObverseConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 39:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_39_BoolToVisibilityObverseConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 40:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_40_BoolToVisibilityReverseConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 41:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_41_VisibilityReverserConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 42:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_42_StoryboardManagement;
                userType.AddMemberName("ID");
                xamlType = userType;
                break;

            case 43:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 44:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_44_WallpeperCategoryConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 45:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_45_ColorfulButton;
                userType.AddMemberName("BackgroundBrush");
                userType.AddMemberName("Text");
                userType.AddMemberName("MaskBrush");
                userType.AddMemberName("Command");
                userType.AddMemberName("MaskOpacity");
                userType.AddMemberName("NextStepIconVisibility");
                userType.AddMemberName("NextStepIconImage");
                userType.AddMemberName("TextAlignment");
                userType.AddMemberName("BackgroundCornerRadius");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("BackgroundImage");
                userType.AddMemberName("BackgroundImageStretch");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 46:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 47:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 48:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 49:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 50:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 51:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 52:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 53:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.AddMemberName("IsTiltEnabled");
                userType.AddMemberName("SuppressTilt");
                xamlType = userType;
                break;

            case 54:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.AddMemberName("Behaviors");
                xamlType = userType;
                break;

            case 55:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                userType.CollectionAdd = VectorAdd_55_BehaviorCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 56:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 57:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.StackPanel"));
                userType.Activator = Activate_57_CommandStackPanel;
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 58:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 59:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 60:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.Activator = Activate_60_EventTriggerBehavior;
                userType.SetContentPropertyName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.Actions");
                userType.AddMemberName("Actions");
                userType.AddMemberName("EventName");
                userType.AddMemberName("SourceObject");
                userType.AddMemberName("AssociatedObject");
                xamlType = userType;
                break;

            case 61:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                userType.CollectionAdd = VectorAdd_61_ActionCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 62:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.Activator = Activate_62_InvokeCommandAction;
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("InputConverter");
                userType.AddMemberName("InputConverterParameter");
                userType.AddMemberName("InputConverterLanguage");
                xamlType = userType;
                break;

            case 63:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 64:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_64_ImageControl;
                userType.AddMemberName("Source");
                userType.AddMemberName("LoadingSource");
                xamlType = userType;
                break;

            case 65:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 66:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 67:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_67_MainPageHub;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 68:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 69:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 70:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.DictionaryAdd = MapAdd_70_ObservableDictionary;
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 71:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_71_ChosenPageViewModel;
                userType.AddMemberName("Music");
                userType.AddMemberName("Videos");
                userType.AddMemberName("FileTypePickerVisibility");
                userType.AddMemberName("ListSelectionMode");
                userType.AddMemberName("SelectionModeVisibility");
                userType.AddMemberName("SelectedButtonVisibility");
                userType.AddMemberName("MaskPanelVisibility");
                userType.AddMemberName("SendButtonVisibility");
                userType.AddMemberName("CommandBarVisibility");
                userType.AddMemberName("FlyoutListSelectionMode");
                userType.AddMemberName("ChangeSelectionModeCommand");
                userType.AddMemberName("GotoSendToPageCommand");
                userType.AddMemberName("FileTypePickerControlCommand");
                userType.AddMemberName("DeleteFilesCommand");
                userType.AddMemberName("AddPictureCommand");
                userType.AddMemberName("AddFileCommand");
                userType.AddMemberName("UnselectAllCommand");
                userType.AddMemberName("SelectAllCommand");
                userType.AddMemberName("ItemTapperCommand");
                userType.AddMemberName("ItemHoldCommand");
                userType.AddMemberName("ShowFlyoutCommand");
                userType.AddMemberName("HideFlyoutCommand");
                userType.AddMemberName("ChosenItemCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 72:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.CollectionAdd = VectorAdd_72_List;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 73:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.Generic.List`1<Object>"));
                userType.Activator = Activate_73_GroupingItemList;
                userType.CollectionAdd = VectorAdd_73_GroupingItemList;
                userType.AddMemberName("Key");
                xamlType = userType;
                break;

            case 74:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_74_List;
                userType.CollectionAdd = VectorAdd_74_List;
                userType.AddMemberName("Capacity");
                userType.AddMemberName("Count");
                xamlType = userType;
                break;

            case 75:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 76:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_76_BoolReverserConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 77:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_77_ArtistVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 78:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_78_FileTypeToImageConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 79:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_79_FullscreenMask;
                userType.AddMemberName("ShowLoadingImage");
                userType.AddMemberName("FullscreenMaskVisibility");
                userType.AddMemberName("ShowText");
                userType.AddMemberName("Text");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 80:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_80_RiceStepButton;
                userType.AddMemberName("BackStepIconVisibility");
                userType.AddMemberName("BackgroundBrush");
                userType.AddMemberName("Text");
                userType.AddMemberName("IsGoback");
                userType.AddMemberName("BackgroundCornerRadius");
                userType.AddMemberName("MaskBrush");
                userType.AddMemberName("MaskOpacity");
                userType.AddMemberName("DisplayTextAlignment");
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("NextStepIconVisibility");
                userType.AddMemberName("StepIconBrush");
                userType.AddMemberName("BackStepIconBackgroundBrush");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 81:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_81_ChosenPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 82:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_82_LabelItem;
                userType.AddMemberName("Source");
                userType.AddMemberName("IsEnabledVisibility");
                userType.AddMemberName("IsHighlight");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 83:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_83_InboxPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 84:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Grid"));
                userType.Activator = Activate_84_CommandGrid;
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("IsBackground");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 85:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 86:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_86_Wallpaper;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 87:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_87_WallpapperItem;
                userType.AddMemberName("NavigationHelper");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 88:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_88_WallpapperSearchMore;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 89:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_89_SelectPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 90:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_90_FeedbackViewModel;
                userType.AddMemberName("FeedbackContent");
                userType.AddMemberName("NotifiedMessage");
                userType.AddMemberName("NotifiedPanelVisibility");
                userType.AddMemberName("MaskPanelVisibility");
                userType.AddMemberName("TxtContentIsReadOnly");
                userType.AddMemberName("RefreshFeedbackCommand");
                userType.AddMemberName("SendFeedbackCommand");
                userType.AddMemberName("Feedbacks");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 91:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.CollectionAdd = VectorAdd_91_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 92:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Shared.BaseClass.JsonSerializer"));
                userType.Activator = Activate_92_FeedbackModel;
                userType.AddMemberName("feedbackId");
                userType.AddMemberName("app");
                userType.AddMemberName("appVersion");
                userType.AddMemberName("content");
                userType.AddMemberName("createDate");
                userType.AddMemberName("deviceModel");
                userType.AddMemberName("os");
                userType.AddMemberName("osVersion");
                userType.AddMemberName("reply");
                userType.AddMemberName("replied");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 93:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_93_JsonSerializer;
                xamlType = userType;
                break;

            case 94:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_94_VisibilityToBoolReverseConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 95:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_95_FeedbackPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 96:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_96_PrivacyPolicyPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 97:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_97_SettingsViewModel;
                userType.AddMemberName("PhoneUsedSpaceString");
                userType.AddMemberName("PhoneFreeSpaceString");
                userType.AddMemberName("PhoneStorageUsedSpacePercent");
                userType.AddMemberName("SDCardInfoPanelVisibility");
                userType.AddMemberName("SDCardUsedSpaceString");
                userType.AddMemberName("SDCardFreeSpaceString");
                userType.AddMemberName("SDCardStorageUsedSpacePercent");
                userType.AddMemberName("AboutCommand");
                userType.AddMemberName("ChoseStorageFolderCommand");
                userType.AddMemberName("ClearWallpapperCacheCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 98:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 99:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_99_StorageSpacePercentToWidthConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 100:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_100_SettingsPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 101:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_101_MainPageGridItemWidthConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 102:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_102_MainPageSpaceProgressbarConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 103:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_103_FileSystemRoot;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 104:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_104_ImageControTest;
                userType.AddMemberName("UriString");
                userType.AddMemberName("LoadingUriString");
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 105:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_105_OfficeFilesTest;
                userType.AddMemberName("Files");
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 106:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<Windows.Storage.StorageFile>"));
                userType.CollectionAdd = VectorAdd_106_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 107:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_107_Collection;
                userType.CollectionAdd = VectorAdd_107_Collection;
                xamlType = userType;
                break;

            case 108:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 109:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Normal", Windows.Storage.FileAttributes.Normal);
                userType.AddEnumValue("ReadOnly", Windows.Storage.FileAttributes.ReadOnly);
                userType.AddEnumValue("Directory", Windows.Storage.FileAttributes.Directory);
                userType.AddEnumValue("Archive", Windows.Storage.FileAttributes.Archive);
                userType.AddEnumValue("Temporary", Windows.Storage.FileAttributes.Temporary);
                xamlType = userType;
                break;

            case 110:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 111:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_111_FileListPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 112:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_112_ReceivePage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 113:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_113_HistoryPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 114:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_114_SendToPageViewModel;
                userType.AddMemberName("DisplayedUser1");
                userType.AddMemberName("DisplayedUser2");
                userType.AddMemberName("DisplayedUser3");
                userType.AddMemberName("DisplayedUser4");
                userType.AddMemberName("DisplayedUser5");
                userType.AddMemberName("DisplayedUser6");
                userType.AddMemberName("DisplayedUser7");
                userType.AddMemberName("Users");
                userType.AddMemberName("GiftboxDisplayString");
                userType.AddMemberName("AllUserGridVisibility");
                userType.AddMemberName("AllUserListVisibility");
                userType.AddMemberName("MaskPanelVisibility");
                userType.AddMemberName("DebugTipText");
                userType.AddMemberName("DebugTipTextblockVisibility");
                userType.AddMemberName("UserListItemTapCommand");
                userType.AddMemberName("UserListCloseCommand");
                userType.AddMemberName("UserGridItemCommand");
                userType.AddMemberName("RescanCommand");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 115:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.AddMemberName("CurrentPresence");
                userType.AddMemberName("From");
                userType.AddMemberName("UserHostName");
                userType.AddMemberName("UserIcon");
                userType.AddMemberName("UserDeviceIcon");
                userType.AddMemberName("NickName");
                userType.AddMemberName("IsDisplayedInGrid");
                userType.AddMemberName("RecieveWithoutAllowance");
                userType.AddMemberName("PresenceStatus");
                userType.AddMemberName("Status");
                userType.AddMemberName("PipeRole");
                userType.AddMemberName("NeedRefill");
                userType.AddMemberName("ContentBaseUrl");
                userType.AddMemberName("Piper");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 116:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<ObtaTia.Model.UserModel>"));
                userType.CollectionAdd = VectorAdd_116_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 117:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_117_Collection;
                userType.CollectionAdd = VectorAdd_117_Collection;
                xamlType = userType;
                break;

            case 118:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Shared.MessageProtocol.JsonMessage.BaseMessage"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 119:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Shared.BaseClass.JsonSerializer"));
                userType.Activator = Activate_119_BaseMessage;
                xamlType = userType;
                break;

            case 120:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("OFFLINE", Shared.BaseClass.PresenceStatusModeEnum.OFFLINE);
                userType.AddEnumValue("RECEIVE", Shared.BaseClass.PresenceStatusModeEnum.RECEIVE);
                userType.AddEnumValue("GROUP", Shared.BaseClass.PresenceStatusModeEnum.GROUP);
                userType.AddEnumValue("SEND", Shared.BaseClass.PresenceStatusModeEnum.SEND);
                userType.AddEnumValue("IDLE", Shared.BaseClass.PresenceStatusModeEnum.IDLE);
                userType.AddEnumValue("IDEL", Shared.BaseClass.PresenceStatusModeEnum.IDEL);
                xamlType = userType;
                break;

            case 121:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Online", ObtaTia.Model.UserStatusEnum.Online);
                userType.AddEnumValue("Offline", ObtaTia.Model.UserStatusEnum.Offline);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 122:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Client", ObtaTia.Model.PipeRoleEnum.Client);
                userType.AddEnumValue("Server", ObtaTia.Model.PipeRoleEnum.Server);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 123:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 124:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_124_UserDisplayIconButtonTest;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 125:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_125_UserDisplayIconButton;
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 126:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_126_SendToPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 127:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_127_About;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 128:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_128_QSG;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 129:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.ObservableCollection`1<ObtaTia.DataSources.UserIconInfo>"));
                userType.Activator = Activate_129_UserIcons;
                userType.CollectionAdd = VectorAdd_129_UserIcons;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 130:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<ObtaTia.DataSources.UserIconInfo>"));
                userType.Activator = Activate_130_ObservableCollection;
                userType.CollectionAdd = VectorAdd_130_ObservableCollection;
                xamlType = userType;
                break;

            case 131:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_131_Collection;
                userType.CollectionAdd = VectorAdd_131_Collection;
                userType.AddMemberName("Count");
                xamlType = userType;
                break;

            case 132:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.AddMemberName("IconPath");
                userType.AddMemberName("IconIndex");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 133:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_133_UserInfo;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 134:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_134_Popularization;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 135:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_135_TransferListPageViewModel;
                userType.AddMemberName("TransferList");
                userType.AddMemberName("MainListView");
                userType.AddMemberName("TransferResult");
                userType.AddMemberName("TransferResultVisibility");
                userType.AddMemberName("CompletedVisibility");
                userType.AddMemberName("TransferCompleted");
                userType.AddMemberName("CancelTransferCommand");
                userType.AddMemberName("ItemButtonTapCommand");
                userType.AddMemberName("CompletedTapCommand");
                userType.AddMemberName("CheckFileTapCommand");
                userType.AddMemberName("TransferedBytesCounter");
                userType.AddMemberName("WholeTransferFileSize");
                userType.AddMemberName("WholeTransferFileSizeString");
                userType.AddMemberName("TransferedPersent");
                userType.AddMemberName("TransferedPersentString");
                userType.AddMemberName("TransferedInfo");
                userType.AddMemberName("TransferedBytesCounterString");
                userType.AddMemberName("ProgressItemMaxValue");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 136:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<ObtaTia.Model.TransferModel>"));
                userType.CollectionAdd = VectorAdd_136_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 137:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_137_Collection;
                userType.CollectionAdd = VectorAdd_137_Collection;
                xamlType = userType;
                break;

            case 138:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_138_TransferModel;
                userType.AddMemberName("User");
                userType.AddMemberName("Id");
                userType.AddMemberName("Record_id");
                userType.AddMemberName("FilePath");
                userType.AddMemberName("FromTo");
                userType.AddMemberName("Name");
                userType.AddMemberName("ExtName");
                userType.AddMemberName("FullName");
                userType.AddMemberName("RawName");
                userType.AddMemberName("FileType");
                userType.AddMemberName("AlbumName");
                userType.AddMemberName("Artist");
                userType.AddMemberName("FileUri");
                userType.AddMemberName("ThumbnailUri");
                userType.AddMemberName("HasThumbnail");
                userType.AddMemberName("TransferType");
                userType.AddMemberName("Duration");
                userType.AddMemberName("DefaultThumbnail");
                userType.AddMemberName("ThumbnailPath");
                userType.AddMemberName("CurrentPercent");
                userType.AddMemberName("CurrentPercentString");
                userType.AddMemberName("RateOfProgress");
                userType.AddMemberName("FileSize");
                userType.AddMemberName("TransferedSize");
                userType.AddMemberName("TransferedSizeString");
                userType.AddMemberName("TransferState");
                userType.AddMemberName("ThumbState");
                userType.AddMemberName("OriginContentItemObject");
                userType.AddMemberName("ButtonShownImage");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 139:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Send", Shared.BaseClass.TransferTypeEnum.Send);
                userType.AddEnumValue("Receive", Shared.BaseClass.TransferTypeEnum.Receive);
                xamlType = userType;
                break;

            case 140:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("None", Shared.BaseClass.TransferItemStateEnum.None);
                userType.AddEnumValue("Failed", Shared.BaseClass.TransferItemStateEnum.Failed);
                userType.AddEnumValue("Done", Shared.BaseClass.TransferItemStateEnum.Done);
                userType.AddEnumValue("Waiting", Shared.BaseClass.TransferItemStateEnum.Waiting);
                userType.AddEnumValue("Downloading", Shared.BaseClass.TransferItemStateEnum.Downloading);
                userType.AddEnumValue("Uploading", Shared.BaseClass.TransferItemStateEnum.Uploading);
                userType.AddEnumValue("Canceled", Shared.BaseClass.TransferItemStateEnum.Canceled);
                userType.AddEnumValue("Exists", Shared.BaseClass.TransferItemStateEnum.Exists);
                userType.AddEnumValue("NotSupport", Shared.BaseClass.TransferItemStateEnum.NotSupport);
                userType.AddEnumValue("StorageFull", Shared.BaseClass.TransferItemStateEnum.StorageFull);
                xamlType = userType;
                break;

            case 141:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("None", Shared.BaseClass.ThumbnailStateEnum.None);
                userType.AddEnumValue("Failed", Shared.BaseClass.ThumbnailStateEnum.Failed);
                userType.AddEnumValue("Waiting", Shared.BaseClass.ThumbnailStateEnum.Waiting);
                userType.AddEnumValue("Downloading", Shared.BaseClass.ThumbnailStateEnum.Downloading);
                userType.AddEnumValue("Done", Shared.BaseClass.ThumbnailStateEnum.Done);
                xamlType = userType;
                break;

            case 142:
                xamlType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 143:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 144:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_144_TransferProgressBarConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 145:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_145_CurrentPercentToProgressbarVisibility;
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 146:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_146_TransferListPage;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 147:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.Activator = Activate_147_MicrosoftPeerManagerViewModel;
                userType.AddMemberName("FindUserCommand");
                userType.AddMemberName("SendToUserCommand");
                userType.AddMemberName("ConnectToUserCommand");
                userType.AddMemberName("PeerConnectedUsers");
                userType.AddMemberName("PeerFoundUsers");
                userType.AddMemberName("PeerManagerStatus");
                userType.AddMemberName("PeerManagerStatusString");
                userType.AddMemberName("LocalPeerId");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 148:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<ObtaTia.Channel.MicrosoftPeer.MicrosoftPeerUserInfo>"));
                userType.CollectionAdd = VectorAdd_148_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 149:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_149_Collection;
                userType.CollectionAdd = VectorAdd_149_Collection;
                xamlType = userType;
                break;

            case 150:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ObtaTia.Utilities.Notifier"));
                userType.AddMemberName("Info");
                userType.AddMemberName("UserVisibility");
                userType.AddMemberName("Presence");
                userType.AddMemberName("TransferingPercentage");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 151:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.AddMemberName("HostName");
                userType.AddMemberName("ServiceName");
                userType.AddMemberName("DiscoveryData");
                userType.AddMemberName("Id");
                userType.AddMemberName("DisplayName");
                xamlType = userType;
                break;

            case 152:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<Windows.Networking.Proximity.PeerInformation>"));
                userType.CollectionAdd = VectorAdd_152_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 153:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_153_Collection;
                userType.CollectionAdd = VectorAdd_153_Collection;
                xamlType = userType;
                break;

            case 154:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, null /* baseType */ );
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 155:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("None", ObtaTia.Channel.MicrosoftPeer.PeerManagerStatusEnum.None);
                userType.AddEnumValue("Searching", ObtaTia.Channel.MicrosoftPeer.PeerManagerStatusEnum.Searching);
                userType.AddEnumValue("Finished", ObtaTia.Channel.MicrosoftPeer.PeerManagerStatusEnum.Finished);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 156:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_156_PeerManagerTest;
                userType.AddMemberName("NavigationHelper");
                userType.AddMemberName("DefaultViewModel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 157:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_157_AllUserDisplayButton;
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 158:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_158_PrivacyPolicyPanel;
                userType.AddMemberName("ShowOprationItems");
                userType.AddMemberName("HadAgreedToPolicy");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 159:
                userType = new global::ObtaTia.ObtaTia_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_159_TwoImageButton;
                userType.AddMemberName("IconSource");
                userType.AddMemberName("IconImageStretch");
                userType.AddMemberName("NormalSource");
                userType.AddMemberName("TappedSource");
                userType.AddMemberName("BackgroudImageStretch");
                userType.AddMemberName("Text");
                userType.AddMemberName("DisplayTextAlignment");
                userType.AddMemberName("Command");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("IsGoback");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            }
            return xamlType;
        }
    }
}

#pragma warning restore 1591
