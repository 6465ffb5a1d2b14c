// Stand-in for the named element collections of System.Windows.Forms.DataVisualization.Charting (WinForms MSChart,
// not served for .NET 10 here). As in the real control, names are unique in a collection: an element added without a
// name gets the first free "<Type>N" name, and a name already taken is refused with an ArgumentException.
using System.Collections.ObjectModel;

namespace System.Windows.Forms.DataVisualization.Charting
{
    internal interface IChartNamedCollection
    {
        Chart Chart { get; }

        void CheckNameFree(string name, ChartNamedElement element);
    }

    public abstract class ChartNamedElement
    {
        private string _name;
        internal IChartNamedCollection Owner;

        protected ChartNamedElement()
        {
        }

        protected ChartNamedElement(string name)
        {
            _name = name;
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }
                Owner?.CheckNameFree(value, this);
                _name = value;
            }
        }

        /// <summary>The chart whose collection holds this element, or null.</summary>
        internal Chart Chart => Owner?.Chart;
    }

    public abstract class ChartNamedElementCollection<T> : Collection<T>, IChartNamedCollection where T : ChartNamedElement
    {
        private readonly string _namePrefix;

        internal ChartNamedElementCollection(Chart chart, string namePrefix)
        {
            Chart = chart;
            _namePrefix = namePrefix;
        }

        internal Chart Chart { get; }

        Chart IChartNamedCollection.Chart => Chart;

        public T FindByName(string name)
        {
            foreach (T element in this)
            {
                if (element.Name == name)
                {
                    return element;
                }
            }
            return null;
        }

        void IChartNamedCollection.CheckNameFree(string name, ChartNamedElement element)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException($"A chart element in the '{GetType().Name}' must have a name.");
            }
            T other = FindByName(name);
            if (other != null && other != element)
            {
                throw new ArgumentException($"A chart element with the name '{name}' already exists in the '{GetType().Name}'.");
            }
        }

        private string NextUniqueName()
        {
            for (int i = 1; ; i++)
            {
                string name = _namePrefix + i;
                if (FindByName(name) == null)
                {
                    return name;
                }
            }
        }

        protected override void InsertItem(int index, T item)
        {
            Adopt(item, null);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            Adopt(item, old);
            if (old != item)
            {
                old.Owner = null;
            }
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T element in this)
            {
                element.Owner = null;
            }
            base.ClearItems();
        }

        private void Adopt(T item, T replaced)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                item.Name = NextUniqueName();
            }
            T other = FindByName(item.Name);
            if (other != null && other != replaced)
            {
                throw new ArgumentException($"A chart element with the name '{item.Name}' already exists in the '{GetType().Name}'.");
            }
            item.Owner = this;
        }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
        internal ChartAreaCollection(Chart chart) : base(chart, "ChartArea")
        {
        }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        internal SeriesCollection(Chart chart) : base(chart, "Series")
        {
        }

        /// <summary>Adds a new series of that name and returns it.</summary>
        public Series Add(string name)
        {
            var series = new Series(name);
            Add(series);
            return series;
        }
    }
}
