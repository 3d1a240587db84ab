/*
 * Holds an update link with update and critical build and version numbers.
 */
using System.Windows;

namespace TruCheckUSB
{
    public class VInfoXml
    {
        public string updateLink = "";
        public ulong updateBuild = 0;
        public ulong updateVersion = 0;
        public ulong criticalBuild = 0;
        public ulong criticalVersion = 0;
        
    }
}
