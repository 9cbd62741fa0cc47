// Stand-in of the vendor control BRARIBEX.VersionInfo: the About content (program name, version, build,
// copyright) and a support link, "SupportLink", that opens strTechnicalSupportURI in the browser. The
// address is the stand-in's own; nothing fetches it.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace BRARIBEX.VersionInfo
{
    public class BRARIBEXVersionInfo : Canvas
    {
        public string strTechnicalSupportURI = "http://localhost/support";

        private readonly TextBlock m_programName = new TextBlock { Name = "ProgramName" };
        private readonly TextBlock m_version = new TextBlock { Name = "Version" };
        private readonly TextBlock m_buildNumber = new TextBlock { Name = "BuildNumber" };
        private readonly TextBlock m_copyRight = new TextBlock { Name = "CopyRight" };
        private readonly Button m_supportLink = new Button { Name = "SupportLink", Content = "Technical support" };

        public BRARIBEXVersionInfo()
        {
            Visibility = Visibility.Collapsed;
            Children.Add(m_programName);
            Children.Add(m_version);
            Children.Add(m_buildNumber);
            Children.Add(m_copyRight);
            Children.Add(m_supportLink);
            m_supportLink.Click += OnSupportLink;
        }

        public void SetProgramName(string name)
        {
            m_programName.Text = name;
        }

        public void SetVersion(string version)
        {
            m_version.Text = version;
        }

        public void SetBuildNumber(string build)
        {
            m_buildNumber.Text = build;
        }

        public void SetCopyRight(int from, int to)
        {
            m_copyRight.Text = "Copyright (c) " + from + "-" + to;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        private void OnSupportLink(object sender, RoutedEventArgs e)
        {
            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri(strTechnicalSupportURI));
        }
    }
}
