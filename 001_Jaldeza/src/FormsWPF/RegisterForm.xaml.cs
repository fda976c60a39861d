/*
 * Registration window. It requires all four fields to be filled, then sends them to
 * Authenticator.RegisterUser with the email lowercased. On success it closes, which lets
 * LoginForm's Closing handler copy the credentials back; otherwise it shows a message. Any
 * exception from the call is caught and its message is shown in the window.
 */
using System;
using System.Windows;
using PmAuth;

namespace Jaldeza.FormsWPF
{
    public partial class RegisterForm : Window
    {
        public RegisterForm(Window owner)
        {
            // The owner is set before InitializeComponent, so the window has its owner from the
            // start.
            this.Owner = owner;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs a)
        {
            try
            {
                if (RegBoxLogin.Text == "" || RegBoxPassword.Password == "" || RegBoxFirstName.Text == "" || RegBoxLastName.Text == "")
                {
                    text.Text = "Не все поля заполнены";
                    return;
                }
                var result = Authenticator.RegisterUser(RegBoxLogin.Text.ToLower(), RegBoxPassword.Password, RegBoxFirstName.Text, RegBoxLastName.Text);
                if (result.Result == Authenticator.AuthResult.OK)
                {
                    // Closing here triggers LoginForm.OnChildClosing, which copies the
                    // credentials.
                    this.Close();
                }
                else if (result.Result == Authenticator.AuthResult.NOCONNECTION)
                {
                    text.Text = "Нет интернет соединения";
                }
                else
                {
                    text.Text = result.Message;
                }
            }
            catch (Exception e)
            {
                text.Text = e.Message;
            }
        }
    }
}
