/*
 * Holds a pool volume and a volume unit as bindable properties, defaulting from the current pool
 * in DataClient when one exists, else 10000 and the default Units value. Setting VolumeUnit copies
 * the new value into the picker through volumeUnitChanged; the picker's ItemSelected handler only
 * writes the selection to the console.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PoolMath;
using static PoolMath.ChemicalTypes;

namespace CydeBex
{
   public partial class PoolVolumeControl : ContentView
   {
      private EnumItem<Units>[] volumeUnits = ChemicalTypes.VolumeUnits;

      public EnumItem<Units>[] VolumeUnits
      {
         get { return volumeUnits; }
      }

      /// <summary>
      /// The default comes from a static initializer, so it reflects whichever pool was current
      /// when the type was first initialized.
      /// </summary>
      public static readonly BindableProperty VolumeProperty =
         BindableProperty.Create (nameof (Volume), typeof (Int64), typeof (PoolVolumeControl), DataClient.Instance?.CurrentPool?.Volume ?? 10000, BindingMode.OneWay);

      public static readonly BindableProperty VolumeUnitProperty =
         BindableProperty.Create (nameof (VolumeUnit), typeof (EnumItem<Units>), typeof (PoolVolumeControl), GetVolumeUnits (DataClient.Instance?.CurrentPool?.PoolVolumeUnit ?? default (Units)), BindingMode.OneWay, propertyChanged: volumeUnitChanged);

      public PoolVolumeControl ()
      {
         InitializeComponent ();

         // Re-reads the current pool for each new control, so the volume can differ from the
         // static default.
         Volume = DataClient.Instance?.CurrentPool?.Volume ?? 10000;

         pickerVolumeUnit.ItemsSource = ChemicalTypes.VolumeUnits;
         pickerVolumeUnit.ItemSelected += PickerVolumeUnit_ItemSelected;
      }

      private void PickerVolumeUnit_ItemSelected (object sender, SelectedItemChangedEventArgs e)
      {
         Console.WriteLine ("Selected: " + e.SelectedItem.ToString ());
      }

      public long Volume
      {
         get
         {
            return (Int64)GetValue (VolumeProperty);
         }
         set
         {
            SetValue (VolumeProperty, value);
         }
      }

      public EnumItem<Units> VolumeUnit
      {
         get
         {
            return (EnumItem<Units>)GetValue (VolumeUnitProperty);
         }
         set
         {
            SetValue (VolumeUnitProperty, value);
         }
      }

      private static void volumeChanged (BindableObject obj, object oldValue, object newValue)
      {
      }

      private static void volumeUnitChanged (BindableObject obj, object oldValue, object newValue)
      {
         // The cast holds because only this type registers the property.
         var control = (PoolVolumeControl)obj;

         control.pickerVolumeUnit.SelectedValue = newValue;
      }
   }

}
