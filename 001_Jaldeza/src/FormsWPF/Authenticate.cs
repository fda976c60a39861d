/*
 * Decides whether the user is authorised, using a token stored as token.txt in the user's Personal
 * folder and falling back to a modal login window. With no file, the window is shown at once. With
 * a file, the token is checked and then used to log in. A successful login saves the returned
 * token, no connection still counts as authorised, and any other outcome deletes the file and
 * shows the window. The window reports its outcome through the shared LoggedIn flag, which is read
 * after ShowDialog returns.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Grasshopper;
using Grasshopper.Kernel;
using PmAuth;
using Authenticator = PmAuth.Authenticator;

namespace Jaldeza.FormsWPF
{
    public static class Authenticate
    {
        /// <summary>
        /// LoginForm sets this flag to true or false. It stays null if the window closes without a
        /// login result, and null is treated as not logged in.
        /// </summary>
        public static bool? LoggedIn = null;

        public static bool GetAuthorisation()
        {
            
            var result = false;

            // The value returned is the file's text, not its location, and that text is what
            // CheckToken and LogInUser receive.
            var tokenPath = FindLocalToken();

            if (tokenPath == null)
            {
                LoginForm loginWindow = new LoginForm();
                loginWindow.ShowDialog();
                result = LoggedIn != null ? (bool) LoggedIn : false;
            }
            else if (Authenticator.CheckToken(tokenPath) == Authenticator.TokenResult.ACTUAL)
            {
                var tokentResult = Authenticator.LogInUser(tokenPath);
                if (tokentResult.Result == Authenticator.AuthResult.OK)
                {
                    // The token returned by the login replaces the stored one.
                    SaveToken(tokentResult.Token);
                    result = true;
                }
                else if (tokentResult.Result == Authenticator.AuthResult.NOCONNECTION)
                {
                    // Without a connection the existing token is trusted and left on disk, so work
                    // can continue offline.
                    result = true;
                }
                else
                {
                    DeletLocalToken();
                    LoginForm loginWindow = new LoginForm();
                    loginWindow.ShowDialog();
                    result = LoggedIn != null ? (bool) LoggedIn : false;
                }
            }
            else
            {
                DeletLocalToken();
                LoginForm loginWindow = new LoginForm();
                loginWindow.ShowDialog();
                result = LoggedIn != null ? (bool) LoggedIn : false;
            }

            return result;
        }

        public static string FindLocalToken()
        {
            string token = null;
            // The same path is built in SaveToken and DeletLocalToken, so all three must stay
            // identical.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\token.txt";
            if (File.Exists(path))
            {
                 token = File.ReadAllText(path);
            }
            return token;
        }

        public static void SaveToken(string token)
        {
            File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\token.txt", token, Encoding.UTF8);
        }

        public static void DeletLocalToken()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\token.txt";
            // The existence check keeps the delete from running when there is no file.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
                
        }
    }
}
