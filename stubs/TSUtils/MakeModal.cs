// Stand-in for the vendor's MakeModal scope: while it lives the application's open windows take no input, as under a modal dialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    public sealed class MakeModal : IDisposable
    {
        private readonly List<Form> mDisabled = new List<Form>();

        // The engine's modal state is the application's: every enabled open form is disabled until Dispose.
        public MakeModal(Engine engine)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Enabled)
                {
                    form.Enabled = false;
                    mDisabled.Add(form);
                }
            }
        }


        public void Dispose()
        {
            foreach (Form form in mDisabled)
            {
                if (!form.IsDisposed)
                    form.Enabled = true;
            }
            mDisabled.Clear();
        }
    }
}
