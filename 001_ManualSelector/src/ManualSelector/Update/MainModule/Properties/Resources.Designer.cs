namespace ManualSelector.Update.MainModule.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ManualSelector.Update.MainModule.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース型を使用して、すべての厳密な型指定リソース検索に対する現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   MainForm.Text に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MessageBoxButtonsCancel に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Close App To Update Manual Files.  Applications that may be running. ¥nPlease reset it after / exit and update the [ManuSelector]. Xls being used in the ¥n following applications. ¥n Microsoft Excel に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string CloseManualFile {
            get {
                return ResourceManager.GetString("CloseManualFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorAnotherUserRunning に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorAnotherUserRunning {
            get {
                return ResourceManager.GetString("ErrorAnotherUserRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorDownloadFailed に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorDownloadFailed {
            get {
                return ResourceManager.GetString("ErrorDownloadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorGeneral に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorGeneral {
            get {
                return ResourceManager.GetString("ErrorGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorNoInternetConnection に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorNoInternetConnection {
            get {
                return ResourceManager.GetString("ErrorNoInternetConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorNotAdministrator に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorNotAdministrator {
            get {
                return ResourceManager.GetString("ErrorNotAdministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ErrorRequiredFileMissing に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorRequiredFileMissing {
            get {
                return ResourceManager.GetString("ErrorRequiredFileMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Name に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewName {
            get {
                return ResourceManager.GetString("ListViewName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Size に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewSize {
            get {
                return ResourceManager.GetString("ListViewSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///    MB に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewSizeUnit {
            get {
                return ResourceManager.GetString("ListViewSizeUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   State に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewState {
            get {
                return ResourceManager.GetString("ListViewState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Complete に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewStateComplete {
            get {
                return ResourceManager.GetString("ListViewStateComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewStateFailed {
            get {
                return ResourceManager.GetString("ListViewStateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewStateGettingUpdates {
            get {
                return ResourceManager.GetString("ListViewStateGettingUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Waiting に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ListViewStateWaiting {
            get {
                return ResourceManager.GetString("ListViewStateWaiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap ManuSelector {
            get {
                object obj = ResourceManager.GetObject("ManuSelector", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   No update available. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NoUpdateAvailable {
            get {
                return ResourceManager.GetString("NoUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   84,20 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string TaskCheckingForUpdates {
            get {
                return ResourceManager.GetString("TaskCheckingForUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   130,20 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string TaskGettingUpdates {
            get {
                return ResourceManager.GetString("TaskGettingUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Update Complete! に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string UpdateComplete {
            get {
                return ResourceManager.GetString("UpdateComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Update for reference manual. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string UpdateForReferenceManual {
            get {
                return ResourceManager.GetString("UpdateForReferenceManual", resourceCulture);
            }
        }
    }
}
