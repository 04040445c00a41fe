/*
 * Makes a WPF PasswordBox bindable through an attached Password property, since the box's own
 * Password cannot be bound. Setting Attach to true subscribes to the box's PasswordChanged event.
 * Each keystroke then copies the text into the attached property while IsUpdating is true. When a
 * binding source changes the attached property instead, the callback writes the value into the
 * box. IsUpdating and the temporary unsubscribe stop either direction from echoing back into the
 * other.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelbeRio.Utility
{
    /// <summary>
    /// 定义PasswordBox对象帮助类（给PasswordBox对象定义属性）
    /// </summary>
    public class PasswordBoxHelper
    {
        #region Password

        // 用于绑定密码的依赖属性
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                "Password",
                typeof(string),
                typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        /// <summary>
        /// This must be set to true in XAML alongside the Password binding; without it, typing in
        /// the box never updates the bound property.
        /// </summary>
        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        #endregion

        #region IsUpdating

        // 标记当前是否正由PasswordBox更新依赖属性Password
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));

        // 依赖属性Password发生变化时，更新PasswordBox的密码
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            // Removing the handler first stops the assignment below from raising PasswordChanged
            // and re-entering this helper. Adding it back afterwards leaves exactly one
            // subscription, because removing a handler that is not subscribed does nothing.
            passwordBox.PasswordChanged -= PasswordChanged;

            // When the change came from the box itself, its text already equals the new value, so
            // it is not written back.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        #endregion

        #region Attach

        // 附加依赖属性（通过该属性将Password和IsUpdating依赖项属性附加到PasswordBox）
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnAttachPropertyChanged));

        /// <summary>
        /// Ignores elements that are not PasswordBox. When the value flips from true to false the
        /// handler is removed, and when it flips from false to true it is added.
        /// </summary>
        private static void OnAttachPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox _Password = sender as PasswordBox;

            if (_Password == null)
                return;
            if ((bool)e.OldValue)
            {
                _Password.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                _Password.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            // The flag must be set before SetPassword, because SetPassword synchronously runs
            // OnPasswordPropertyChanged, which checks it. WPF runs that callback only when the
            // value actually differs.
            SetIsUpdating(passwordBox, true);

            SetPassword(passwordBox, passwordBox.Password);

            // Clears the flag so that later changes from the binding source are written into the
            // box again.
            SetIsUpdating(passwordBox, false);
        }

        #endregion
    }
}
