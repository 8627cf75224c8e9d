// Stands in for NHapi's NHapi.Base.Model: the HL7 v2 message tree (messages, groups, segments with
// numbered repeating fields, primitive and composite data types, Varies). Parts are made when first read.
using System;
using System.Collections.Generic;
using System.Linq;
using NHapi.Base.validation.impl;

namespace NHapi.Base.Model
{
    public interface IType
    {
        IMessage Message { get; }
    }

    public interface IStructure
    {
        IMessage Message { get; }
        string GetStructureName();
    }

    public interface IMessage : IStructure
    {
        string Version { get; }
        DefaultValidation ValidationContext { get; set; }
        IStructure GetStructure(string name, int rep = 0);
    }

    public abstract class AbstractPrimitive : IType
    {
        protected AbstractPrimitive(IMessage message, string description) { Message = message; }
        public IMessage Message { get; }
        /// <summary>
        /// Setting Value here only stores the string, and values are checked only when a parser
        /// encodes them; the library's setter applies the message's validation context primitive
        /// rules as soon as the value is set, and throws DataTypeException for a bad value.
        /// </summary>
        public string Value { get; set; }
    }

    public abstract class AbstractComposite : IType
    {
        private readonly List<IType> components = new();
        protected AbstractComposite(IMessage message, string description) { Message = message; }
        public IMessage Message { get; }
        /// <summary>Components in order (1-based position = index + 1); null where never set.</summary>
        public IReadOnlyList<IType> Components => components;

        protected T Component<T>(int number) where T : IType
        {
            while (components.Count < number) components.Add(null);
            return (T)(components[number - 1] ??= Make<T>(Message));
        }

        internal static T Make<T>(IMessage message) => (T)Activator.CreateInstance(typeof(T), message, null);
    }

    /// <summary>A field whose data type is chosen by the message (OBX-5).</summary>
    public class Varies : IType
    {
        public Varies(IMessage message, string description = null) { Message = message; }
        public IMessage Message { get; }
        public IType Data { get; set; }
    }

    public abstract class AbstractSegment : IStructure
    {
        private readonly SortedDictionary<int, List<IType>> fields = new();
        protected AbstractSegment(AbstractGroup parent) { Parent = parent; }
        public AbstractGroup Parent { get; }
        public IMessage Message => Parent.Message;
        public string GetStructureName() => GetType().Name;
        public int FieldCount => fields.Count == 0 ? 0 : fields.Keys.Max();
        public IList<IType> GetField(int number) => fields.TryGetValue(number, out var reps) ? reps : new List<IType>();

        /// <summary>
        /// Asking for a repetition past the next one creates every missing repetition here, so rep
        /// 3 on an empty field makes four. The library's getter throws HL7Exception for such a gap
        /// instead.
        /// </summary>
        protected T Field<T>(int number, int rep = 0) where T : IType
        {
            if (!fields.TryGetValue(number, out var reps)) fields[number] = reps = new List<IType>();
            while (reps.Count <= rep) reps.Add(AbstractComposite.Make<T>(Message));
            return (T)reps[rep];
        }

        protected T[] Fields<T>(int number) => GetField(number).Cast<T>().ToArray();
    }

    public abstract class AbstractGroup : IStructure
    {
        private readonly List<(string Name, Func<IStructure> Make, List<IStructure> Reps)> children = new();
        protected AbstractGroup(AbstractGroup parent) { Parent = parent; }
        public AbstractGroup Parent { get; }
        public virtual IMessage Message => Parent.Message;
        public virtual string GetStructureName() => GetType().Name;

        /// <summary>The child structures made so far, in the group's order, with their names.</summary>
        public IEnumerable<(string Name, IStructure Structure)> Structures => children.SelectMany(c => c.Reps.Select(r => (c.Name, r)));

        protected void Add(string name, Func<IStructure> make) => children.Add((name, make, new List<IStructure>()));

        /// <summary>
        /// An unknown name makes First throw InvalidOperationException here, where the library
        /// throws HL7Exception. A repetition past the next one is filled with new instances here,
        /// where the library also throws HL7Exception.
        /// </summary>
        public IStructure GetStructure(string name, int rep = 0)
        {
            var child = children.First(c => c.Name == name);
            while (child.Reps.Count <= rep) child.Reps.Add(child.Make());
            return child.Reps[rep];
        }

        protected T Get<T>(string name, int rep = 0) => (T)GetStructure(name, rep);
    }

    public abstract class AbstractMessage : AbstractGroup, IMessage
    {
        protected AbstractMessage(string version) : base(null) { Version = version; }
        public override IMessage Message => this;
        public string Version { get; }
        public DefaultValidation ValidationContext { get; set; }
    }
}
