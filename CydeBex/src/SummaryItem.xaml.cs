/*
 * Shows one TestTypeSummary: each assignment to the bindable Summary property is caught in
 * OnPropertyChanged, which makes it the content's binding context, attaches the rounded-corner
 * effect, and points the outline background and four label colours at its accent colour resource.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CydeBex
{
    public partial class SummaryItem : ContentView
    {
        public static readonly BindableProperty SummaryProperty =
            BindableProperty.Create("Summary", typeof(TestTypeSummary), typeof(SummaryItem));

        public SummaryItem()
        {
            InitializeComponent();
            // Summary has no default value, so the context starts as null and is set again once a
            // summary is assigned.
            Content.BindingContext = Summary;
        }

        public TestTypeSummary Summary
        {
            get { return GetValue(SummaryProperty) as TestTypeSummary; }
            set { SetValue(SummaryProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // SetValue on SummaryProperty raises this override with the property name, so this
            // branch is where the view reacts to a new summary.
            if (propertyName == nameof(Summary))
            {
                Content.BindingContext = Summary;

                // Attach the rounded-corner effect to the outline only once; it is re-resolved on
                // each Summary change as a new instance, so the check by its id keeps repeated
                // assignments from stacking copies.
                var effect = Effect.Resolve("CydeBex.RoundTheCornersEffect");
                if (!outline.Effects.Any(e => e.ResolveId == effect.ResolveId))
                    outline.Effects.Add(effect);

                RoundTheCornersEffect.SetBackgroundColorResource(outline, Summary.AccentColorResourceKey);

                // Dynamic resources let the labels follow the accent colour if that resource is
                // later replaced.
                labelName.SetDynamicResource(Label.TextColorProperty, Summary.AccentColorResourceKey);
                labelPpm.SetDynamicResource(Label.TextColorProperty, Summary.AccentColorResourceKey);
                labelTests.SetDynamicResource(Label.TextColorProperty, Summary.AccentColorResourceKey);
                labelTotal.SetDynamicResource(Label.TextColorProperty, Summary.AccentColorResourceKey);
            }
        }
    }
}
