/*
 * Code-behind for the login window. It sends the entered credentials to Authenticator.LogInUser
 * and shows the result as a message and a face icon. It records the outcome in
 * Authenticate.LoggedIn and saves the token on success, before closing. It also hands off to the
 * registration window: it hides itself, shows that window modally, copies the registered
 * credentials back while the child closes, and then shows itself modally again.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Grasshopper.Kernel;
using PmAuth;

namespace Jaldeza.FormsWPF
{
    public partial class LoginForm : Window
    {
        public LoginForm()
        {
            InitializeComponent();
            // The window starts with the neutral face icon; the login paths below swap it for the
            // love or sad face.
            head.DataContext = new Source(Source.Icon.Head);
        }

        private void Button_Log_In(object sender, RoutedEventArgs e)
        {
            Log_In(textBoxLogin.Text, textBoxPassword.Password);
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Sign_Up(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press opens registration.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                RegisterForm registerWindow = new RegisterForm(this);
                Hide();
                // Closing runs while the child's fields can still be read, so the credentials are
                // copied there; Closed then resets the message and shows this window again.
                registerWindow.Closing += OnChildClosing;
                registerWindow.Closed += OnChildClosed;
                registerWindow.ShowDialog();
            }
        }

        private bool Log_In(string email, string password)
        {
            // flagEmpty does not stop the login call; it only chooses the failure message shown
            // below.
            bool flagEmpty = email == "" || password == "" ? true : false;
            // The email is lowercased, matching the lowercasing done when registering.
            var result = Authenticator.LogInUser(email.ToLower(), password);
            var token = result.Token;
            if (result.Result == Authenticator.AuthResult.OK)
            {
                text.Text = result.Message;
                head.DataContext = new Source(Source.Icon.Head_Love);
                // Pushing a frame that ends at Render priority, and then invoking an empty
                // Background action, lets the new message and icon be drawn before the UI thread
                // blocks in Sleep. Without these steps the 3-second pause would show the old
                // content.
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(
                    delegate(object parameter)
                    {
                        frame.Continue = false;
                        return null;
                    }), null);
                Dispatcher.PushFrame(frame);
                this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                Thread.Sleep(3000);
                // LoggedIn is set before Close so that, when ShowDialog returns in
                // GetAuthorisation, the flag already reads true.
                Authenticate.LoggedIn = true;
                Authenticate.SaveToken(token);
                this.Close();
                return true;
            }
            else if (result.Result == Authenticator.AuthResult.NOCONNECTION)
            {
                // No connection leaves LoggedIn unchanged and keeps the window open for another
                // try.
                text.Text = "Отсутствует подключение к интернету";
                head.DataContext = new Source(Source.Icon.Head_Sad);
                return false;
            }
            else
            {
                // A rejected login sets the flag to false, so closing the window afterwards counts
                // as not logged in.
                Authenticate.LoggedIn = false;
                if (!flagEmpty)
                {
                    text.Text = result.Message;
                }
                else
                {
                    text.Text = "Не все поля заполнены";
                }
                
                head.DataContext = new Source(Source.Icon.Head_Sad);
                return false;
            }
        }

        private void OnChildClosing(object sender, EventArgs e)
        {
            // The login is lowercased as it is copied, consistent with Log_In.
            textBoxLogin.Text = (sender as RegisterForm).RegBoxLogin.Text.ToLower();
            textBoxPassword.Password = (sender as RegisterForm).RegBoxPassword.Password;
            email = (sender as RegisterForm).RegBoxLogin.Text.ToLower();
            password = (sender as RegisterForm).RegBoxPassword.Password;
        }

        private string email { get; set; }
        private string password { get; set; }

        private void OnChildClosed(object sender, EventArgs e)
        {
            text.Text = "Please enter your credentials";
            head.DataContext = new Source(Source.Icon.Head);
            // Reopens this window modally after registration ends.
            ShowDialog();
        }

        /// <summary>
        /// Hover highlighting for a clickable text block: white on enter, restored to dark grey on
        /// leave.
        /// </summary>
        private void OnEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = Brushes.White;
        }

        private void OnLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = new SolidColorBrush(Color.FromArgb(255, 28, 28, 28));
        }
    }
}
