/*
 * Builds lazily evaluated filter-and-sort queries over customer, site and intervention lists for
 * archive browsing. The customer and site overloads share one search pattern: a blank term keeps
 * every item, and any other term keeps an item only if one of several text fields contains it,
 * with both sides lowercased first. The customer and intervention overloads then choose a sort key
 * from an e_AnalysisArchiveOrder value. Nothing is copied, so each result reflects the source list
 * at the moment it is enumerated.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using EVVARIO.ViewModels;
using Google.Protobuf.WellKnownTypes;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EVVARIO.Extensions
{
    public static class J1Extensions
    {
        // Archive

        public static IEnumerable<TabCustomer> ToOrderedItems(this List<TabCustomer> customers, string searchTerm, ViewModels.e_AnalysisArchiveOrder archiveOrder)
        {
            string str = searchTerm;
            // The predicate starts as accept-all, so a null, empty or whitespace-only term returns
            // every customer.
            Func<TabCustomer, bool> where = (TabCustomer c) => true;
            // With a term, a null field yields null through ?. and fails the == true test instead
            // of throwing. For example, term "abc" matches a Boiler of "ABC-200" because both
            // strings are lowercased with the current culture before Contains.
            if (!string.IsNullOrWhiteSpace(str))
            {
                where = (TabCustomer c) => (c.Name?.ToLower().Contains(str.ToLower()) == true) ||
                                           (c.Surname?.ToLower().Contains(str.ToLower()) == true) ||
                                           (c.Address?.ToLower().Contains(str.ToLower()) == true) ||
                                           (c.Notes?.ToLower().Contains(str.ToLower()) == true) ||
                                           (c.Boiler?.ToLower().Contains(str.ToLower()) == true);
            }

            // Each case applies the same filter and orders by one field with the default comparer
            // for that field's type; for string keys, a null value sorts ahead of any non-null
            // value.
            switch (archiveOrder)
            {
                case ViewModels.e_AnalysisArchiveOrder.NameAsc: return customers.Where(where).OrderBy(c => c.Name);
                case ViewModels.e_AnalysisArchiveOrder.NameDes: return customers.Where(where).OrderByDescending(c => c.Name);
                case ViewModels.e_AnalysisArchiveOrder.DateAsc: return customers.Where(where).OrderBy(c => c.Date);
                case ViewModels.e_AnalysisArchiveOrder.DateDes: return customers.Where(where).OrderByDescending(c => c.Date);

                case ViewModels.e_AnalysisArchiveOrder.SurnameAsc: return customers.Where(where).OrderBy(c => c.Surname);
                case ViewModels.e_AnalysisArchiveOrder.SurnameDes: return customers.Where(where).OrderByDescending(c => c.Surname);
                case ViewModels.e_AnalysisArchiveOrder.NotesAsc: return customers.Where(where).OrderBy(c => c.Notes);
                case ViewModels.e_AnalysisArchiveOrder.NotesDes: return customers.Where(where).OrderByDescending(c => c.Notes);
                case ViewModels.e_AnalysisArchiveOrder.AddressAsc: return customers.Where(where).OrderBy(c => c.Address);
                case ViewModels.e_AnalysisArchiveOrder.AddressDes: return customers.Where(where).OrderByDescending(c => c.Address);
                case ViewModels.e_AnalysisArchiveOrder.BurnerAsc: return customers.Where(where).OrderBy(c => c.Boiler);
                case ViewModels.e_AnalysisArchiveOrder.BurnerDes: return customers.Where(where).OrderByDescending(c => c.Boiler);
            }

            // Reached only for an order value that no case handles, and then the caller gets no
            // customers at all, even when the search term matches.
            return new List<TabCustomer>();
        }
        /// <summary>
        /// Applies the same blank-means-all, lowercase substring test to Tag, Manufacturer, Model
        /// and Notes, but never sorts, so matches keep the collection's own order. SerialNumber is
        /// not searched.
        /// </summary>
        public static IEnumerable<TabSito> ToOrderedItems(this ObservableCollection<TabSito> sites, string searchTerm)
        {
            string str = searchTerm;
            Func<TabSito, bool> where = (TabSito s) => true;
            if (!string.IsNullOrWhiteSpace(str)) where = (TabSito s) => (s.Tag?.ToLower().Contains(str.ToLower()) == true) ||
                                                                        (s.Manufacturer?.ToLower().Contains(str.ToLower()) == true) ||
                                                                        (s.Model?.ToLower().Contains(str.ToLower()) == true) ||
                                                                        (s.Notes?.ToLower().Contains(str.ToLower()) == true);
            return sites.Where(where);
        }
        public static IEnumerable<TabIntervento> ToOrderedItems(this List<TabIntervento> interventi, ViewModels.e_AnalysisArchiveOrder archiveOrder)
        {
            // Only the two date orders sort. Every other value, including the name, notes or
            // address orders that the customer overload honours, returns the same list instance
            // unsorted.
            switch (archiveOrder)
            {
                case ViewModels.e_AnalysisArchiveOrder.DateAsc: return interventi.OrderBy(i => i.Date);
                case ViewModels.e_AnalysisArchiveOrder.DateDes: return interventi.OrderByDescending(i => i.Date);
                default: return interventi;
            }
        }
        
        // J1

        public static IEnumerable<TabCustomer> FilterToJ1Items(this List<TabCustomer> customers)
        {
            // Keeps only customers whose Family is J1.
            return customers.Where(c => c.Family == e_AnalyzerType.J1);
        }
    }
}
