/*
 * Splits a backslash path: for @"dir\name.ext", GetFileName gives "name" and GetDirectory gives
 * "dir". Substring throws when GetFileName gets a name with no dot, or GetDirectory gets a path
 * with no backslash.
 */
using System;

namespace Teltelix.Common
{
    public class CommonFiles
    {
        public static string GetFileName(string str)
        {
            string file_name = str.Substring(str.LastIndexOf('\\') + 1);
            file_name = file_name.Substring(0, file_name.LastIndexOf('.'));
            return file_name;
        }
        public static string GetDirectory(string path)
        {
            int last_index = path.LastIndexOf("\\");

            return path.Substring(0, last_index);
        }
    }
}
