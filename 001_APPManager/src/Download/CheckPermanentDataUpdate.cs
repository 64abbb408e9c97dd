/*
 * Finds out whether a newer permanent data package is available and either downloads it or alerts
 * the user about it. CheckAvailablePermanentData reads update.xml on a worker thread and fills the
 * four version fields, then asks AppManagerInfo for the server's version. The info completion
 * handler uses those fields to download, delete a leftover zip, re-download or alert. Binary
 * downloads end in ShowUpdateAlert, which moves its UI changes onto MainContent's dispatcher.
 * CheckAvailablePermanentData must run first, because the handlers and DownloadBinary rely on the
 * fields it sets.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

using I4Framework;
using I4Framework.Serializable;

namespace APPManager.Download
{
	class CheckPermanentDataUpdate
	{
		public static CheckPermanentDataUpdate self = null;

		/// <summary>
		/// Built from update.xml's AppManagerKey with ".PermanentData" appended, so a key "X" gives
		/// "X.PermanentData"; used as the download id and as the zip file name prefix.
		/// </summary>
		public String permanent_data_id = "";
		/// <summary>
		/// Version recorded as current in update.xml, or "0.0.0" when the key is missing.
		/// </summary>
		public String permanent_data_ver = "";
		public String permanent_data_new_ver = "";
		/// <summary>
		/// Set from the info result or from DownloadBinary's argument; ShowUpdateAlert uses it for
		/// its repeat check and the tray message.
		/// </summary>
		public String permanent_data_server_ver = "";

		#region CheckAvailableUpdate - 檢查是否有 Permanent Data 更新

		/// <summary>
		/// Returns at once, and the checking runs on a new thread. If update.xml is missing, no
		/// request is made and no event fires.
		/// </summary>
		public void CheckAvailablePermanentData ()
		{
			//這裡開始使用 Thread 直接啟動作業。

			Thread startDownloadThread = new Thread( new ThreadStart ( delegate( )
			{
				try
				{
					//update.xml 的路徑。
					String dataPath = Prop.AppRootPath + "update.xml";
					if ( File.Exists( dataPath ) == false ) return;

					Property<String, String> ssdData = new Property<String, String>();
					System.Xml.XmlTextReader fileReader = new System.Xml.XmlTextReader( dataPath );

					ssdData. ReadXml ( fileReader );
					fileReader. Close();

					permanent_data_id = ssdData["AppManagerKey"] + ".PermanentData";

					// The "0.0.0" defaults keep both versions non-null. When both keys are missing
					// the two values are equal, so the completion handler never re-downloads.
					if ( ssdData.ContainsKey( "PermanentDataCurrVer" ) == false )
					{
						permanent_data_ver = "0.0.0";
					}
					else
					{
						permanent_data_ver = ssdData[ "PermanentDataCurrVer" ];
					}

					if ( ssdData.ContainsKey( "PermanentDataNewVer" ) == false )
					{
						permanent_data_new_ver = "0.0.0";
					}
					else
					{
						permanent_data_new_ver = ssdData[ "PermanentDataNewVer" ];
					}

					AppManagerInfo permanentDataInfo = new AppManagerInfo();
					// Handlers are attached before Download so that its result reaches this
					// object.
					permanentDataInfo. OnCompletedEvent += permanentDataInfo_OnCompletedEvent;
					permanentDataInfo. OnFailedEvent += permanentDataInfo_OnFailedEvent;

					permanentDataInfo. Download( permanent_data_id );
				}
				catch ( Exception ex )
				{
					// Exceptions on this thread are only logged, so a failed check ends without
					// notice.
					Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
				}
			} ) );

			// This worker thread touches no UI; ShowUpdateAlert marshals its UI work through the
			// dispatcher.
			startDownloadThread. SetApartmentState( ApartmentState.MTA );
			startDownloadThread. Start();
		}


		#endregion

		#region DownloadBinary - 下載最新版本

		public void DownloadBinary ( String id, String version )
		{
			try
			{
				// The setting defaults to "1", and only an exact "0" turns off automatic download.
				// In that case only the alert is shown, and the server version field keeps
				// whatever value it already had.
				string checkAutoDownloadSystemUpdate = Func.GetAppGlobalPermanentData( "AutoDownloadSystemUpdate", "1" ).ToString();
				if ( checkAutoDownloadSystemUpdate == "0" )
				{
					ShowUpdateAlert();
				}
				else
				{
					// Recorded before the download starts so that the alert raised on completion
					// reports and checks this version.
					permanent_data_server_ver = version;

					Thread startDownloadThread = new Thread( new ThreadStart ( delegate( )
					{
						try
						{
							AppManagerBinary permanentDataBinary = new AppManagerBinary();
							permanentDataBinary. OnDownloadCompletedEvent += permanentDataBinary_OnCompletedEvent;
							permanentDataBinary. OnFailedEvent += permanentDataBinary_OnFailedEvent;

							// The third argument is the same update.xml key name that filled
							// permanent_data_new_ver.
							permanentDataBinary. Download( id, version, "PermanentDataNewVer" );
						}
						catch ( Exception ex )
						{
							Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
						}
					} ) );

					startDownloadThread. SetApartmentState( ApartmentState.MTA );
					startDownloadThread. Start();
				}
			}
			catch ( Exception ex )
			{
				Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
			}
		}

		#endregion

		#region CheckPermanentData Event

		private void permanentDataInfo_OnFailedEvent (object sender, EventArgs e)
		{
			// A failure is only logged; no retry or alert follows.
			Func.SystemLogger( Define.LogStatus.FAIL, this, "permanentDataInfo_OnFailedEvent" );
		}

		private void permanentDataInfo_OnCompletedEvent (object sender, EventArgs e)
		{
			try
			{
				// If sender is not an AppManagerInfo, the cast yields null, and the next line
				// throws into the catch below.
				AppManagerInfo downloadDetail = sender as AppManagerInfo;
				permanent_data_server_ver = downloadDetail. version;

				// A true result downloads the server's version. Otherwise the locally recorded new
				// version and its zip decide what happens.
				bool isNewer = MainContent.CompareVersion( permanent_data_server_ver, permanent_data_new_ver );

				// #1 : 先檢查 server 的版本是否比此檔案的新版更新
				if ( isNewer == true )
				{
					DownloadBinary( permanent_data_id, permanent_data_server_ver );
				}
				else
				{
					// 先取得可能的 Zip 檔名
					string filename_zip = Prop.AppRootPath + "Update\\" + permanent_data_id + "." + permanent_data_new_ver + ".zip";

					// 若此檔案存在, 則會產生兩種狀況
					if ( File.Exists( filename_zip ) == true )
					{
						// #2-1 : 若新版與目前版本相同 , 則刪除此 Zip File
						if ( permanent_data_new_ver == permanent_data_ver )
						{
							// Deletes by folder and id, not by the exact zip path tested above.
							MainContent.self. DeleteZipFile( Prop.AppRootPath + "Update", permanent_data_id );
						}
						else
						{
							// #2-2 : 反之若以下載版本與次檔案的新版並不相同 , 此時就應該依照下載的內容進行提示
							ShowUpdateAlert();
						}
					}
					else
					{
						// 最後, 若未有此檔案, 且新版與目前版本不同 , 則新版本須再下載
						if ( permanent_data_new_ver != permanent_data_ver )
						{
							// This path skips the AutoDownloadSystemUpdate check in DownloadBinary
							// and downloads permanent_data_new_ver rather than the server version.
							Thread startDownloadThread = new Thread( new ThreadStart ( delegate( )
							{
								try
								{
									AppManagerBinary permanentDataBinary = new AppManagerBinary();
									permanentDataBinary. OnDownloadCompletedEvent += permanentDataBinary_OnCompletedEvent;
									permanentDataBinary. OnFailedEvent += permanentDataBinary_OnFailedEvent;

									permanentDataBinary. Download( permanent_data_id, permanent_data_new_ver, "PermanentDataNewVer" );
								}
								catch ( Exception ex )
								{
									Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
								}
							} ) );

							startDownloadThread. SetApartmentState( ApartmentState.MTA );
							startDownloadThread. Start();
						}
					}
				}
			}
			catch ( Exception ex )
			{
				Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
			}
		}

		/// <summary>
		/// 下載最新版失敗時要執行的動作
		/// </summary>
		private void permanentDataBinary_OnFailedEvent ( object sender, EventArgs e )
		{
			Func.SystemLogger( Define.LogStatus.FAIL, this, "permanentDataBinary_OnFailedEvent" );
		}

		/// <summary>
		/// 下載最新版完成時要執行的動作
		/// </summary>
		private void permanentDataBinary_OnCompletedEvent ( object sender, EventArgs e )
		{
			// Every completed download leads here, and the repeat check inside decides whether
			// anything is shown.
			ShowUpdateAlert();
		}

		#endregion

		#region ShowUpdateAlert - 顯示有新版本的訊息

		/// <summary>
		/// Skips the alert when alertAppid already holds this server version under "PermanentData".
		/// For example, a stored "1.2.0" with server "1.2.0" shows nothing, while server "1.3.0"
		/// shows the alert. The UI work is queued with BeginInvoke because callers run on worker
		/// threads, and the method returns without waiting.
		/// </summary>
		private void ShowUpdateAlert()
		{
			try
			{
				// 這裡為顯示檢查動作完成後還有更新的動作。

				// #1 : 若是曾經未提示過 (未比對到 appid : "PermanentData" 的版本) 才進行顯示 , 避免連續跳出相同訊息匡
				if ( ( MainContent.alertAppid. ContainsKey( "PermanentData" ) == false ) || ( MainContent.alertAppid[ "PermanentData" ]. ToString() != permanent_data_server_ver ) )
				{
					MainContent.self.Dispatcher. BeginInvoke( DispatcherPriority.Normal, new ThreadStart ( delegate( )
					{
						try
						{
							#region 顯示 "有 Permanent Data 更新" 訊息

							// The title is the app name plus the postfix for the current culture.
							// The text is the "Setting File" resource followed by resource
							// APPM.k915, and the app id and version go along with it.
							MainContent.self. ShowSystemTrayMessage( Func.GetResource( "App.Name", "APP Manager" ).ToString() + Func.GetAppGlobalPermanentData( "Postfix." + Prop.AppCulture, "" ),
																	Func.GetResource( "APPM.k942", "Setting File" ).ToString() + " " + Func.GetResource( "APPM.k915" ).ToString(),
																	"PermanentData",
																	permanent_data_server_ver );

							#endregion 顯示 "有 Permanent Data 更新" 訊息


							#region 讓右上角 UPDATE 恢復按鍵

							MainContent.self. ChangeSystemTrayIcon( true );

							// btn4 is re-enabled only when it was disabled, and is then collapsed
							// while btn3 is made visible.
							if ( MainContent.self.btn4 != null && MainContent.self.btn4. IsEnabled == false )
							{
								MainContent.self.btn4. IsEnabled = true;
								MainContent.self.btn4.Visibility = Visibility.Collapsed;
							}

							if ( MainContent.self.btn3 != null )
							{
								MainContent.self.btn3.Visibility = Visibility.Visible;
							}

							if ( MenuBar.btn4 != null )
							{
								MenuBar.btn4.Visibility = Visibility.Visible;
							}

							// Each control is null-checked because any of the menus may not exist.
							// The tooltips are cleared before ShowUpdateButtonToolTip runs, and
							// the "4" window postfix also reveals menu_systemUpdate.
							if ( MenuBar2.self != null && MenuBar2.self.btn4 != null )
							{
								MenuBar2.self.btn4.Visibility = Visibility.Visible;
								MenuBar2.self.btn4.ToolTip = null;

								if ( MainContent.MainWindowPostfix == "4" )
								{
									MainContent.self.menu_systemUpdate.Visibility = Visibility.Visible;
									MainContent.self.menu_systemUpdate.ToolTip = null;
								}

								Common.ShowUpdateButtonToolTip();
							}

							#endregion 讓右上角 UPDATE 恢復按鍵
						}
						catch ( Exception ex )
						{
							Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
						}
					} ) );
				}
			}
			catch ( Exception ex )
			{
				Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
			}
		}

		#endregion
	}
}
