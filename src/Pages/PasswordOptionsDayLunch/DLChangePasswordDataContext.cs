/*
 * Holds the three values a change-password page reads: the account, whether it was reached from
 * login, and whether the change is mandatory; all are plain auto-properties with no checks.
 */
namespace com.albedex.fendaria.Pages.PasswordOptionsDayLunch
{
    /// <summary>
    /// Parametri comuni per la pagina Change Password
    /// </summary>
    public class DLChangePasswordDataContext
    {
        /// <summary>
        /// Indica l'account che deve cambiare la password obbligatoriamente
        /// </summary>
        public string Email
        {
            // Starts null, and no format check is made.
            get; set;
        }
        /// <summary>
        /// Indica se l'utente è stato reinderizzato alla pagina di Change Password in accesso
        /// </summary>
        public bool FromLogin
        {
            get;
            set;
        }
        /// <summary>
        /// Indica se la pagina di Change Password deve forzare l'obbligatorietà
        /// </summary>
        public bool ForceChangePassword
        {
            // Defaults to false and is not linked to FromLogin.
            get;
            set;
        }
    }
}
