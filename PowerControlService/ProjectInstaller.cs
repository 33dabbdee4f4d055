/*
 * Found by InstallUtil through RunInstaller. It installs the service as LocalSystem with start
 * type Disabled.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace PowerControlService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
