/*
 * Supplies Windows storage locations. The database folder is the WPF product-code folder under the
 * roaming application data folder, logs go in a subfolder of it, and shareable files go to the
 * user's Documents folder. The paths are only computed, not created.
 */
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using MITEVEX.Utility.Core;
using System;
using System.IO;
using System.IO.Compression;

namespace SYBENO.Interfaces
{
    public class SaveW10 : ISave
    {
        public string DatabasePath { get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.PRODUCT_CODE(e_RuntimePlatform.WPF)); }
        public string LogDirectory { get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), EVVARIO.Functions.Constants.PRODUCT_CODE(e_RuntimePlatform.WPF), EVVARIO.Functions.Constants.DIR_LOG); }

        public String ShareablePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }
}
