using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CydeBex
{
    public partial class CalculatorPage : ContentPage
    {
        CalculatorViewModel viewModel;
        bool isManualUpdate = false;

        readonly string[] ops = new string[]{"+", "-", "/", "*", "="};

        string display = "0";
        /// <summary>
        /// Encompasses the last operator, used for each instance of the operator.
        /// If no operator, it is =
        /// </summary>
        string lastOp = "=";
        int lastTextLen = 0;
        double val = 0;
        bool wasCmdLast = true;

        public CalculatorPage(bool showSave = false)
        {
            ShowSave = showSave;
            InitializeComponent();

            if (!ShowSave)
            {
                // Index 0 is the Save item, the first toolbar item declared in the XAML.
                ToolbarItems.RemoveAt(0);
            }

            viewModel = new CalculatorViewModel();
            // The page is popped before the result is handed to OnSaved.
            viewModel.OnSaved = async () =>
            {
                await Navigation.PopModalAsync();
                OnSaved(val);
            };
            viewModel.OnCanceled = async () =>
            {
                await Navigation.PopModalAsync();
            };
            BindingContext = viewModel;
        }

        public Action<double> OnSaved { get; set; }

        public bool ShowSave { get; private set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            entry.Focus();
        }

        void Clear_Clicked(object sender, EventArgs e)
        {
            entry.Focus();
            val = 0;
            isManualUpdate = true;
            entry.Text = "";
            display = "0";
            displayLabel.Text = "0";
            lastOp = "=";
            wasCmdLast = true;
        }

        void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps only digits, the four operators and the decimal point; assigning the filtered
            // text raises this handler again with the cleaned value, which is shorter than the typed
            // text, so neither call handles the removed character.
            var output = Regex.Replace(e.NewTextValue, "[^0-9+\\-*/.]+", "");
            if (e.NewTextValue != output)
            {
                lastTextLen = e.NewTextValue.Length;
                entry.Text = output;
                return;
            }

            int newLen = entry.Text.Length;

            if (newLen >= lastTextLen && newLen > 0)
            {
                handleCmd(entry.Text.Last().ToString());
            }

            lastTextLen = newLen;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;

            if (btn is null)
                return;

            string cmd = btn.CommandParameter.ToString();
            handleCmd(cmd);

            entry.Focus();
        }

        void handleCmd(string cmd)
        {
            if (ops.Contains(cmd))
            {
                // display holds the previous result or the digits typed since the last operator,
                // so an operator applies lastOp to it: 2, +, 3, = gives val 2 then 5. Text that is
                // no number, such as "." or "1.2.3", counts as 0.
                Double.TryParse(display, out double newNum);

                if (lastOp == "+")
                {
                    val += newNum;
                }
                else if (lastOp == "-")
                {
                    val -= newNum;
                }
                else if (lastOp == "/")
                {
                    // Division by zero yields infinity or NaN under double rules rather than
                    // throwing.
                    val /= newNum;
                }
                else if (lastOp == "*")
                {
                    val *= newNum;
                }
                else if (lastOp == "=")
                {
                    val = newNum;
                }

                wasCmdLast = true;

                // The operator just pressed is kept and applied when the next operator arrives.
                lastOp = cmd;
                display = val.ToString();
                isManualUpdate = true;
                entry.Text = string.Empty;
            }
            else
            {
                // The first digit after an operator replaces the shown result instead of appending
                // to it.
                if (wasCmdLast)
                {
                    display = string.Empty;
                    isManualUpdate = true;
                    entry.Text = string.Empty;
                    wasCmdLast = false;
                }
                display += cmd;
            }

            displayLabel.Text = display;
        }
    }
}
