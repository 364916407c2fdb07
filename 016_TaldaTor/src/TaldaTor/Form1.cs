using System;
using System.Windows.Forms;
using TaldaTor.Properties;

namespace TaldaTor
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
            
            Hide();
        }

        /// <summary>
        /// Application.Run shows the main form, so this hides it again straight away.
        /// </summary>
        private void Form1_VisibleChanged(object sender, EventArgs e)
        {
            // not sure what could make the form visible, but just in case....
            if(this.Visible)
                Hide();
        }

        
    }
}
