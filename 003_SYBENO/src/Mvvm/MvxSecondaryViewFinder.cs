/*
 * Maps a view model to MeasuresListView only when its direct base type is MeasuresListViewModel;
 * any other type throws.
 */
using System;
using EVVARIO;
using EVVARIO.ViewModels.WPF;
using SYBENO.Views;

namespace SYBENO.Mvvm
{
    public class MvxSecondaryViewFinder : MvvmCross.Views.IMvxViewFinder
    {
        public Type GetViewType(Type viewModelType)
        {
            // Only the immediate base type is checked, so MeasuresListViewModel itself and types
            // two levels below it both reach the throw.
            if (viewModelType.BaseType == typeof(MeasuresListViewModel))
            {
                return typeof(MeasuresListView);
            }


            throw new Exception("Could not find view from viewModel:" + viewModelType);
        }
    }
}
