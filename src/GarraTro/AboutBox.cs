/*
 * Shows the about page. When the page markup supplies no content, it builds a version view from
 * the executing assembly's full name. It tells the App when the user leaves for the
 * technical-support link. When the page is reached with the "Resume" flag set, or on returning
 * from that browser, it relights the LED through the app's EffectCenter once the page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Reflection;


using BRARIBEX.VersionInfo;

namespace GarraTro
{
	public partial class AboutBox : PhoneApplicationPage
	{
        private BRARIBEXVersionInfo m_VersionInfo = null;

		public AboutBox()
		{
			InitializeComponent();

			if (null == this.Content)
			{
				// Retrieve the current running assembly
				Assembly asm = Assembly.GetExecutingAssembly();
				// get the app name ( it's no necessarily the metadata app name
                String strProgramName = EvroVo.LocalizedStrings.GetResourceString("AutoTranslated_IDS_APP_TITLE");

				// get the app info : version, branch, date, time
				String strAssemblyFullVersion = asm.FullName;
				String strAssemblyVersion = strAssemblyFullVersion.Split(new Char[] { ',', '=' })[2];

				// manually build the centered version page
				m_VersionInfo = new BRARIBEXVersionInfo();
				m_VersionInfo.SetProgramName(strProgramName);
				// The version shows the first two parts ("1.2") and the build number the last two
				// ("3.4"); a version with fewer than four parts would throw
				// IndexOutOfRangeException.
				m_VersionInfo.SetVersion(strAssemblyVersion.Split(new Char[] { '.' })[0] + "." + strAssemblyVersion.Split(new Char[] { '.' })[1]);
				m_VersionInfo.SetBuildNumber(strAssemblyVersion.Split(new Char[] { '.' })[2] + "." + strAssemblyVersion.Split(new Char[] { '.' })[3]);
				this.m_VersionInfo.SetCopyRight(2005, 2010);
				this.m_VersionInfo.Show();
				this.Content = this.m_VersionInfo;
			}
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			EvroVo.DebugUtil.Info("[App]::OnNavigatedFrom Url: {0}", e.Uri);

			// Compares the whole target URI string with the support URI. When they match, the App
			// records the browser visit, and EffectCenter.Resume then skips relighting.
			if( null != e && null != m_VersionInfo && m_VersionInfo.strTechnicalSupportURI == e.Uri.ToString())
			{
				EvroVo.App cApp = System.Windows.Application.Current as EvroVo.App;

				if (null != cApp)
				{
					cApp.HandleOpenBrowser();
				}
			}

			base.OnNavigatedFrom(e);
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			bool isComingBackFromBrowser = EvroVo.App.HandleBackFromBrowser();

			if ( true == Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey("Resume") || true == isComingBackFromBrowser )
			{
				EvroVo.DebugUtil.Info("[AboutBox]::From Resume...");
				// Waiting for Loaded runs Resume once the page is shown; OnLoaded unhooks itself,
				// so one navigation triggers one Resume.
				this.Loaded += OnLoaded;
			}

			base.OnNavigatedTo(e);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.Loaded -= OnLoaded;

			EvroVo.App cApp = System.Windows.Application.Current as EvroVo.App;

			if ( null == cApp )
			{
				return;
			}

			if( null == cApp.m_EccController && null == cApp.WigetInterface  )
			{
				return;
			}

			if (null != cApp.m_EccController)
			{
				cApp.m_EccController.Resume();
			}
		}
	}
}
