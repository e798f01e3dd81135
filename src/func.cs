/*
 * Static helpers built on the application's startup folder: counting non-blank lines of pasted
 * text, mapping a remote photo to a local image with a bundled placeholder as fallback, building
 * paths into sys_img, and pulling post identifiers out of wall links. The result depends on where
 * the executable lives, not on the current directory.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace LikeMe
{
    /// <summary>
    /// Plain holder for a task id, a link and a success flag; the constructor copies its three
    /// arguments unchanged.
    /// </summary>
    class ApiResult
    {
        public string task_id { get; set; }
        public string url { get; set; }
        public bool isOk { get; set; }

        public ApiResult(string task_id_, string url_, bool isOk_)
        {
            this.task_id = task_id_;
            this.url = url_;
            this.isOk = isOk_;
        }
    }
    class Func
    {
        /// <summary>
        /// Counts lines that are still non-empty after CR and LF are trimmed, so Windows line
        /// endings and blank lines are ignored: "a\r\n\r\nb" gives 2. A line of spaces still
        /// counts. On null input the exception goes to L.LW and 0 is returned.
        /// </summary>
        public static int GetCountStrings(string text)
        {
            int count = 0;
            try
            {
                var strings = text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var temp in strings)
                {
                    var trim = temp.Trim(new char[] { '\n', '\r' });
                    if (trim != "")
                    {
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                L.LW(ex);
            }
            return count;
        }
        /// <summary>
        /// Only the file name of photo_50 is used, so a link ending in abc.jpg maps to
        /// images\abc.jpg under the startup folder. If that file is missing, the method returns
        /// camera_100.png from sys_img when size is exactly "100", and camera_50.png otherwise.
        /// </summary>
        public static string GetPhoto(string photo_50, string size = null)
        {
            string name = System.IO.Path.GetFileName(photo_50);
            string currentPath = System.Windows.Forms.Application.StartupPath;

            string root = System.IO.Path.Combine(currentPath, @"images");

            string final = System.IO.Path.Combine(root, name);

            if (System.IO.File.Exists(final))
            {
                return final;

            }
            else
            {
                string thepath = System.IO.Path.Combine(currentPath, @"sys_img");
                if (size == "100")
                {
                    final = System.IO.Path.Combine(thepath, @"camera_100.png");
                }
                else
                {
                    final = System.IO.Path.Combine(thepath, @"camera_50.png");
                }

                return final;
            }
        }
        /// <summary>
        /// The path is built without checking that the file exists.
        /// </summary>
        public static string GetImg(string name)
        {
            string currentPath = System.Windows.Forms.Application.StartupPath;
            string root = System.IO.Path.Combine(currentPath, @"sys_img");
            return System.IO.Path.Combine(root, name);
        }
        public static StringCollection GetPostIDs(string str)
        {
            StringCollection result = new StringCollection();
            // An optional minus sign may follow "wall", so wall-12_345 yields "-12_345"; every
            // such occurrence is added in the order it appears.
            Regex regex = new Regex(@"wall(?<id>[-]?[0-9]*_[0-9]+)", RegexOptions.Multiline | RegexOptions.Singleline);

            if (regex.IsMatch(str))
            {
                foreach (Match match in regex.Matches(str))
                {
                    result.Add(match.Groups["id"].Value);
                }
            }

            return result;
        }
    }
}
