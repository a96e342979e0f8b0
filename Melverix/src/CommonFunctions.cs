/*
 * Provides a static regular-expression check of email address format.
 */
using System;
using System.Text.RegularExpressions;

namespace Melverix
{
    public class CommonFunctions
    {

        public static Boolean ValidateEmail(String Email)
        {
            string strRegex = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
            Regex re = new Regex(strRegex, RegexOptions.Compiled);
            if (!re.IsMatch(Email))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
