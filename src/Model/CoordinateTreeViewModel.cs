/*
 * Tree node for coordinate systems: each node carries a name, a display name, an optional ZwCAD
 * system and child nodes kept in name order.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.Model
{
    public class CoordinateTreeViewModel
    {
        public CoordinateTreeViewModel()
        {
            Children = new ObservableCollection<CoordinateTreeViewModel>();
            ICollectionView view = CollectionViewSource.GetDefaultView(Children);
            // WPF returns the same default view for this collection wherever it is bound, so the
            // sort on Name applies everywhere; a new collection set through Children gets no sort.
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public GeoCoordinateSystem CSInfo { get; set; }
        public ObservableCollection<CoordinateTreeViewModel> Children { get; set; }
    }
}
