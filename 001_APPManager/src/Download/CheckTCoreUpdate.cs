/*
 * Finds out whether a newer TCore package is available and either downloads it or alerts the user
 * about it. CheckAvailableTC reads the TCore key and versions from update.xml on a worker thread,
 * then asks AppManagerInfo for the server's version. The info completion handler compares versions
 * and either downloads, deletes a leftover zip, re-downloads or alerts. Binary completion always
 * calls ShowUpdateAlert, which applies its tray and button changes on MainContent's dispatcher.
 * The handlers and DownloadBinary depend on the fields filled by CheckAvailableTC, so it must run
 * first.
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
	class CheckTCoreUpdate
	{
		public static CheckTCoreUpdate self = null;

		/// <summary>
		/// The TCoreKey value from update.xml, used unchanged as the download id and the zip file
		/// name prefix.
		/// </summary>
		public String tcore_id = "";
		public String tcore_ver = "";
		public String tcore_new_ver = "";
		/// <summary>
		/// Set from the info result or from DownloadBinary's argument; used by the alert's repeat
		/// check.
		/// </summary>
		public String tcore_server_ver = "";

		#region CheckAvailableTC - 檢查是否有 TCore 更新

		/// <summary>
		/// Returns at once, and the work runs on a new thread. A missing update.xml ends it with no
		/// request made.
		/// </summary>
		public void CheckAvailableTC ()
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

					// These three keys are read without defaults.
					tcore_id = ssdData["TCoreKey"];
					tcore_ver = ssdData["TCoreCurrVer"];
					tcore_new_ver = ssdData["TCoreNewVer"];

					AppManagerInfo tcoreInfo = new AppManagerInfo();
					// Handlers are attached before Download so that its completion or failure
					// reaches this object.
					tcoreInfo. OnCompletedEvent += TCInfo_OnCompletedEvent;
					tcoreInfo. OnFailedEvent += TCInfo_OnFailedEvent;

					tcoreInfo. Download( tcore_id );
				}
				catch ( Exception ex )
				{
					Func.SystemLogger( Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace );
				}
			} ) );

			// No UI is touched on this thread.
			startDownloadThread. SetApartmentState( ApartmentState.MTA );
			startDownloadThread. Start();
		}


		#endregion

		#region 檢查 tcore_id 下載 Binary

		/// <summary>
		/// 準備要下載比對到的 App
		/// </summary>
		public void DownloadBinary ( String id, String version )
		{
			try
			{
				// Only an exact "0" disables automatic download, and then only the alert is
				// raised, using the server version already stored.
				string checkAutoDownloadSystemUpdate = Func.GetAppGlobalPermanentData( "AutoDownloadSystemUpdate", "1" ).ToString();
				if ( checkAutoDownloadSystemUpdate == "0" )
				{
					ShowUpdateAlert();
				}
				else
				{
					// Stored before the thread starts so that the alert after completion uses this
					// version.
					tcore_server_ver = version;

					Thread startDownloadThread = new Thread( new ThreadStart ( delegate( )
					{
						try
						{
							AppManagerBinary tcoreBinary = new AppManagerBinary();
							tcoreBinary. OnDownloadCompletedEvent += TCBinary_OnCompletedEvent;
							tcoreBinary. OnFailedEvent += TCBinary_OnFailedEvent;

							// Passes the update.xml key name that filled tcore_new_ver.
							tcoreBinary. Download( id, version, "TCoreNewVer" );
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

		#region tcore_id Info 被呼叫時的兩種行為處理 (Event)

		/// <summary>
		/// 下載執行檔資訊失敗時要執行的動作
		/// </summary>
		private void TCInfo_OnFailedEvent ( object sender, EventArgs e )
		{
			// A failure is only logged, with no retry.
			Func.SystemLogger( Define.LogStatus.FAIL, this, "TCInfo_OnFailedEvent" );
		}

		/// <summary>
		/// 下載執行檔資訊完成時要執行的動作
		/// </summary>
		private void TCInfo_OnCompletedEvent ( object sender, EventArgs e )
		{
			try
			{
				// A sender that is not an AppManagerInfo gives null, and the next line throws into
				// the catch.
				AppManagerInfo downloadDetail = sender as AppManagerInfo;
				tcore_server_ver = downloadDetail. version;

				// A true result downloads the server's version. Otherwise tcore_new_ver and its
				// zip under Update decide what happens.
				bool isNewer = MainContent.CompareVersion( tcore_server_ver, tcore_new_ver );

				// #1 : 先檢查 server 的版本是否比此檔案的新版更新
				if ( isNewer == true )
				{
					DownloadBinary( tcore_id, tcore_server_ver );
				}
				else
				{
					// 先取得可能的 Zip 檔名
					string filename_zip = Prop.AppRootPath + "Update\\" + tcore_id + "." + tcore_new_ver + ".zip";

					// 若此檔案存在, 則會產生兩種狀況
					if ( File.Exists( filename_zip ) == true )
					{
						// #2-1 : 若新版與目前版本相同 , 則刪除此 Zip File
						if ( tcore_new_ver == tcore_ver )
						{
							// Removes zips by folder and tcore_id, not by the exact path tested
							// above.
							MainContent.self. DeleteZipFile( Prop.AppRootPath + "Update", tcore_id );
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
						if ( tcore_new_ver != tcore_ver )
						{
							// Unlike DownloadBinary, this path skips the auto-download setting and
							// fetches tcore_new_ver.
							Thread startDownloadThread = new Thread( new ThreadStart ( delegate( )
							{
								try
								{
									AppManagerBinary tcoreBinary = new AppManagerBinary();
									tcoreBinary. OnDownloadCompletedEvent += TCBinary_OnCompletedEvent;
									tcoreBinary. OnFailedEvent += TCBinary_OnFailedEvent;

									tcoreBinary. Download( tcore_id, tcore_new_ver, "TCoreNewVer" );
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
		/// 下載執行檔失敗時要執行的動作
		/// </summary>
		private void TCBinary_OnFailedEvent ( object sender, EventArgs e )
		{
			Func.SystemLogger( Define.LogStatus.FAIL, this, "TCBinary_OnFailedEvent" );
		}

		/// <summary>
		/// 下載執行檔完成時要執行的動作
		/// </summary>
		private void TCBinary_OnCompletedEvent ( object sender, EventArgs e )
		{
			// The repeat check inside ShowUpdateAlert decides whether anything is shown.
			ShowUpdateAlert();
		}

		#endregion

		#region ShowUpdateAlert - 顯示有新版本的訊息

		/// <summary>
		/// Shows nothing when alertAppid already maps "TCore" to this server version. For example,
		/// a stored "2.0.1" with server "2.0.1" is skipped, while "2.0.2" is shown. The UI work is
		/// queued with BeginInvoke from whatever worker thread calls it.
		/// </summary>
		private void ShowUpdateAlert()
		{
			try
			{
				// 這裡為顯示檢查動作完成後還有更新的動作。

				// #1 : 若是曾經未提示過 (未比對到 appid : "TCore" 的版本) 才進行顯示 , 避免連續跳出相同訊息匡
				if ( ( MainContent.alertAppid. ContainsKey( "TCore" ) == false ) || ( MainContent.alertAppid[ "TCore" ]. ToString() != tcore_server_ver ) )
				{
					MainContent.self.Dispatcher. BeginInvoke( DispatcherPriority.Normal, new ThreadStart ( delegate( )
					{
						try
						{
							// The display name comes from global data and falls back to "TCore";
							// it heads the tray message text.
							string tcoreName = Func.GetAppGlobalPermanentData( "TCoreName", "TCore" );

							#region 顯示 "有 TCore 更新" 訊息

							MainContent.self. ShowSystemTrayMessage( Func.GetResource( "App.Name", "APP Manager" ).ToString() + Func.GetAppGlobalPermanentData( "Postfix." + Prop.AppCulture, "" ),
																		tcoreName + " " + Func.GetResource( "APPM.k915" ).ToString(),
																		"TCore",
																		tcore_server_ver );

							#endregion 顯示 "有 TCore 更新" 訊息


							#region 讓右上角 UPDATE 恢復按鍵

							MainContent.self. ChangeSystemTrayIcon( true );

							// btn4 and btn3 are used without null checks, unlike the menu bars
							// below.
							if ( MainContent.self.btn4. IsEnabled == false )
							{
								MainContent.self.btn4. IsEnabled = true;
								MainContent.self.btn4.Visibility = Visibility.Collapsed;
							}
							MainContent.self.btn3.Visibility = Visibility.Visible;


							// NewAppManager chooses which menu bar gets the update button: "1"
							// uses MenuBar, "2" uses MenuBar2, and any other value changes
							// neither.
							if ( MainContent.NewAppManager == "1" )
							{
								if ( MenuBar.btn4 != null )
								{
									MenuBar.btn4.Visibility = Visibility.Visible;
								}
							}
							else if ( MainContent.NewAppManager == "2" )
							{
								if ( MenuBar2.self != null && MenuBar2.self.btn4 != null )
								{
									MenuBar2.self.btn4.Visibility = Visibility.Visible;
									MenuBar2.self.btn4.ToolTip = null;

									// The "4" window postfix also reveals menu_systemUpdate, and
									// the tooltips are cleared before ShowUpdateButtonToolTip sets
									// them.
									if ( MainContent.MainWindowPostfix == "4" )
									{
										MainContent.self.menu_systemUpdate.Visibility = Visibility.Visible;
										MainContent.self.menu_systemUpdate.ToolTip = null;
									}

									Common.ShowUpdateButtonToolTip();
								}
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
