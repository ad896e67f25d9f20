/*
 * Modal dialog that collects a license type, chosen or typed in a combo box, and a registration
 * key; OK closes it with DialogResult.OK so callers can read both properties.
 */
using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	public class EnterKeyForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private Button btnOk;
		private Label lblEnterKey;
		private TextBox tbKey;
		private Label lblUserName;
		private ComboBox cmbLicenseType;

		public string RegistrationKey
		{
			get { return tbKey.Text; }
		}

		/// <summary>
		/// Returns the license-type combo box text, which starts as Personal License.
		/// </summary>
		public string UserName
		{
			get { return cmbLicenseType.Text; }
		}

		public EnterKeyForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.lblEnterKey = new System.Windows.Forms.Label();
			this.tbKey = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.cmbLicenseType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point( 176, 100 );
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size( 75, 23 );
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "Ok";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// lblEnterKey
			// 
			this.lblEnterKey.AutoSize = true;
			this.lblEnterKey.Location = new System.Drawing.Point( 12, 57 );
			this.lblEnterKey.Name = "lblEnterKey";
			this.lblEnterKey.Size = new System.Drawing.Size( 87, 13 );
			this.lblEnterKey.TabIndex = 1;
			this.lblEnterKey.Text = "Registration Key:";
			// 
			// tbKey
			// 
			this.tbKey.Location = new System.Drawing.Point( 12, 74 );
			this.tbKey.Name = "tbKey";
			this.tbKey.Size = new System.Drawing.Size( 239, 20 );
			this.tbKey.TabIndex = 2;
			// 
			// lblUserName
			// 
			this.lblUserName.AutoSize = true;
			this.lblUserName.Location = new System.Drawing.Point( 12, 9 );
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size( 74, 13 );
			this.lblUserName.TabIndex = 2;
			this.lblUserName.Text = "License Type:";
			// 
			// cmbLicenseType
			// 
			this.cmbLicenseType.FormattingEnabled = true;
			this.cmbLicenseType.Items.AddRange( new object[] {
            "Personal License",
            "Business License",
            "Site License",
            "Enterprise License"} );
			this.cmbLicenseType.Location = new System.Drawing.Point( 12, 25 );
			this.cmbLicenseType.Name = "cmbLicenseType";
			this.cmbLicenseType.Size = new System.Drawing.Size( 239, 21 );
			this.cmbLicenseType.TabIndex = 1;
			this.cmbLicenseType.Text = "Personal License";
			// 
			// EnterKeyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 263, 135 );
			this.Controls.Add( this.cmbLicenseType );
			this.Controls.Add( this.lblUserName );
			this.Controls.Add( this.tbKey );
			this.Controls.Add( this.lblEnterKey );
			this.Controls.Add( this.btnOk );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterKeyForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Enter registration info";
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
