namespace ZalroVel.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;

    /// <summary>
    /// Base of the editable records: change notification, edit state and validation rules. The
    /// rules are built anew on each Validate, so a message reads the values of that moment.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        private bool isLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public InstanceStatus DataStatus { get; set; }

        [JsonIgnore]
        public bool IsValid
        {
            get { return this.ErrorList.Count == 0; }
        }

        [JsonIgnore]
        public List<string> ErrorList { get; private set; } = new List<string>();

        /// <summary>
        /// Marks the record as new; derived classes set their defaults, then call Loaded.
        /// </summary>
        public virtual void DefaultData()
        {
            this.isLoaded = false;
            this.DataStatus = InstanceStatus.New;
        }

        /// <summary>
        /// From here on a change marks an unchanged record dirty.
        /// </summary>
        public void Loaded()
        {
            this.isLoaded = true;
        }

        public void Validate()
        {
            this.ErrorList = this.CreateRules().Where(x => !x.IsValid()).Select(x => x.Message).ToList();
        }

        protected virtual List<Rule> CreateRules()
        {
            return new List<Rule>();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.isLoaded && this.DataStatus == InstanceStatus.Unchanged)
            {
                this.DataStatus = InstanceStatus.Dirty;
            }
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class Rule
    {
        protected Rule(string id, string property, string message)
        {
            this.Id = id;
            this.Property = property;
            this.Message = message;
        }

        public string Id { get; private set; }

        public string Property { get; private set; }

        public string Message { get; private set; }

        public abstract bool IsValid();
    }

    public class SimpleRule : Rule
    {
        private readonly SimpleRuleDelegate rule;

        public SimpleRule(string id, string property, string message, SimpleRuleDelegate rule)
            : base(id, property, message)
        {
            this.rule = rule;
        }

        public override bool IsValid()
        {
            return this.rule();
        }
    }
}
