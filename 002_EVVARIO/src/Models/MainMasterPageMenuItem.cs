using System.Windows.Input;

namespace EVVARIO.Models
{
    /// <summary>
    /// Implementation of the Side Menu Items
    /// </summary>
    public class MainMasterPageMenuItem
    {
        /// <summary>Order Index back storage</summary>
        private readonly int order;
        /// <summary>Order Index (higher overrides)</summary>
        public int Order
        {
            get => order;
        }

        /// <summary>Title String back storage</summary>
        private string title;
        /// <summary>Title to display</summary>
        public string Title
        {
            get => title;
            set => title = value;
        }

        ///<summary>Description of the Title to the user</summary>
        private readonly string description;
        /// <summary>Title string to display</summary>
        public string Description
        {
            get => description;
        }

        /// <summary>Title Icon back store. IMPORTANT: Make sure the case of the icon variable stored is important</summary>
        private readonly string icon;
        /// <summary>Title Icon</summary>
        public string Icon
        {
            get => icon;
        }
        /// <summary>Backing store for Command</summary>
        private readonly ICommand command;
        /// <summary>Command binding</summary>
        public ICommand Command
        {
            get => command;
        }

        /// <summary>default empty constructor</summary>
        public MainMasterPageMenuItem() { }

        /// <summary>Basic constructor</summary>
        public MainMasterPageMenuItem(int order, string title, string description)
        {
            this.order = order;
            this.title = title;
            this.description = description;
        }

        /// <summary>Constructor with an icon</summary>
        public MainMasterPageMenuItem(int order, string title, ICommand command, string icon) : this(order, title, "")
        {
            this.icon = icon;
            this.command = command;
        }
    }
}
