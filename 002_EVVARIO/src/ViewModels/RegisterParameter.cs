namespace EVVARIO.ViewModels {
    public class RegisterParameter {
        /// <summary>
        /// Settable flag that starts false; it is this class's only member.
        /// </summary>
        public bool EditingAccount { get; set; } = false;
    }
}
