using System.Windows.Forms;
namespace TalraRo.AzureXplorer.Gen
{
    internal partial class RegexpDesigner
    {
        #region Code

        /// <summary><see cref="System.ComponentModel.IContainer"/></summary>
        private System.ComponentModel.IContainer components = null;

        private TextBox expressionTextBox;
        private Button presetsButton;
        private ContextMenu contextMenu;

        #endregion Code

        #region Dispose

        /// <summary><see cref="System.ComponentModel.Component.Dispose(bool)"/></summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label expressionLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegexpDesigner));
            this.presetsButton = new System.Windows.Forms.Button();
            this.expressionTextBox = new System.Windows.Forms.TextBox();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            expressionLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.MenuItem accountMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem addressMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem businessSectorMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem categoryMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem companyMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem contactTitleMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem countryMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem ccDateMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem ccTypeMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem ccNumberMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem currencyMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem emailMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem fileExtensionMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem filenameMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem filePathMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem nameFullMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem nameFirstMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem nameLastMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem nicknameMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem phoneNumberMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem productNameMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem usStateCodeMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem usStateNameMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem titleMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem urlMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem usCityMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem zipCodeMenuItem = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // expressionLabel
            // 
            resources.ApplyResources(expressionLabel, "expressionLabel");
            expressionLabel.Name = "expressionLabel";
            // 
            // accountMenuItem
            // 
            accountMenuItem.Index = 0;
            accountMenuItem.Tag = "[BCDFGHJKLMNPQRSTVWXYZ][AEIOU][BCDFGHJKLMNPQRSTVWXYZ][0-9]{0,4}";
            resources.ApplyResources(accountMenuItem, "accountMenuItem");
            accountMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // addressMenuItem
            // 
            addressMenuItem.Index = 1;
            addressMenuItem.Tag = resources.GetString("addressMenuItem.Tag");
            resources.ApplyResources(addressMenuItem, "addressMenuItem");
            addressMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // businessSectorMenuItem
            // 
            businessSectorMenuItem.Index = 2;
            businessSectorMenuItem.Tag = "$\"BusinessSectors.txt\"";
            resources.ApplyResources(businessSectorMenuItem, "businessSectorMenuItem");
            businessSectorMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // categoryMenuItem
            // 
            categoryMenuItem.Index = 3;
            categoryMenuItem.Tag = "(Dairy|Beverages|Confections|Seafood|Meat|Poultry|Grain|Cereals|Produce)";
            resources.ApplyResources(categoryMenuItem, "categoryMenuItem");
            categoryMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // companyMenuItem
            // 
            companyMenuItem.Index = 4;
            companyMenuItem.Tag = resources.GetString("companyMenuItem.Tag");
            resources.ApplyResources(companyMenuItem, "companyMenuItem");
            companyMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // contactTitleMenuItem
            // 
            contactTitleMenuItem.Index = 5;
            contactTitleMenuItem.Tag = "(Corporate |Technical |National |International |Business |Consumer |Accessory )(Manager|Owner|Associate|Clerk|Advisor)";
            resources.ApplyResources(contactTitleMenuItem, "contactTitleMenuItem");
            contactTitleMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // countryMenuItem
            // 
            countryMenuItem.Index = 6;
            countryMenuItem.Tag = "$\"Countries.txt\"";
            resources.ApplyResources(countryMenuItem, "countryMenuItem");
            countryMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // ccDateMenuItem
            // 
            ccDateMenuItem.Index = 7;
            ccDateMenuItem.Tag = "(01|02|03|04|05|06|07|08|09|10|11|12)/([01][0-9])";
            resources.ApplyResources(ccDateMenuItem, "ccDateMenuItem");
            ccDateMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // ccTypeMenuItem
            // 
            ccTypeMenuItem.Index = 8;
            ccTypeMenuItem.Tag = "AmEx|Mastercard|VISA";
            resources.ApplyResources(ccTypeMenuItem, "ccTypeMenuItem");
            ccTypeMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // ccNumberMenuItem
            // 
            ccNumberMenuItem.Index = 9;
            ccNumberMenuItem.Tag = "((5[1-5][0-9]{14})|(4[0-9]{12}([0-9]{3})?)|(3[47][0-9]{13}))";
            resources.ApplyResources(ccNumberMenuItem, "ccNumberMenuItem");
            ccNumberMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // currencyMenuItem
            // 
            currencyMenuItem.Index = 10;
            currencyMenuItem.Tag = "$\"CurrencyCodes.txt\"";
            resources.ApplyResources(currencyMenuItem, "currencyMenuItem");
            currencyMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // emailMenuItem
            // 
            emailMenuItem.Index = 11;
            emailMenuItem.Tag = "[a-z]{3,6}([0-9]{0,3}|\\.[a-z]{3,7})@(gmail|yahoo|hotmail|live).com";
            resources.ApplyResources(emailMenuItem, "emailMenuItem");
            emailMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // fileExtensionMenuItem
            // 
            fileExtensionMenuItem.Index = 12;
            fileExtensionMenuItem.Tag = "(bmp|jpg|gif|doc|xls|ppt|txt|pdf|html|xml|png)";
            resources.ApplyResources(fileExtensionMenuItem, "fileExtensionMenuItem");
            fileExtensionMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // filenameMenuItem
            // 
            filenameMenuItem.Index = 13;
            filenameMenuItem.Tag = "[a-z]{3,8}\\.(bmp|doc|xlsx|txt|docx|pdf|jpg|png)";
            resources.ApplyResources(filenameMenuItem, "filenameMenuItem");
            filenameMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // filePathMenuItem
            // 
            filePathMenuItem.Index = 14;
            filePathMenuItem.Tag = "[A-Z]:\\\\(Windows|WinNT|Program|Program Files|Documents and Settings|Inetpub)\\\\(Temp|Business|Sales|Test|Products)\\\\[a-z]{3,5}\\.(bmp|doc|xls|ppt|txt|jpg|png|pdf)";
            resources.ApplyResources(filePathMenuItem, "filePathMenuItem");
            filePathMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // nameFullMenuItem
            // 
            nameFullMenuItem.Index = 15;
            nameFullMenuItem.Tag = "($\"FirstNames.txt\") ($\"LastNames.txt\")";
            resources.ApplyResources(nameFullMenuItem, "nameFullMenuItem");
            nameFullMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // nameFirstMenuItem
            // 
            nameFirstMenuItem.Index = 16;
            nameFirstMenuItem.Tag = "$\"FirstNames.txt\"";
            resources.ApplyResources(nameFirstMenuItem, "nameFirstMenuItem");
            nameFirstMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // nameLastMenuItem
            // 
            nameLastMenuItem.Index = 17;
            nameLastMenuItem.Tag = "$\"LastNames.txt\"";
            resources.ApplyResources(nameLastMenuItem, "nameLastMenuItem");
            nameLastMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // nicknameMenuItem
            // 
            nicknameMenuItem.Index = 18;
            nicknameMenuItem.Tag = "($\"FirstNames.txt\")[1-9]{0,3}";
            resources.ApplyResources(nicknameMenuItem, "nicknameMenuItem");
            nicknameMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // phoneNumberMenuItem
            // 
            phoneNumberMenuItem.Index = 19;
            phoneNumberMenuItem.Tag = "((\\([0-9]{3}\\) )|([0-9]{3}-))[0-9]{3}-[0-9]{4}";
            resources.ApplyResources(phoneNumberMenuItem, "phoneNumberMenuItem");
            phoneNumberMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // productNameMenuItem
            // 
            productNameMenuItem.Index = 20;
            productNameMenuItem.Tag = resources.GetString("productNameMenuItem.Tag");
            resources.ApplyResources(productNameMenuItem, "productNameMenuItem");
            productNameMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // usStateCodeMenuItem
            // 
            usStateCodeMenuItem.Index = 23;
            usStateCodeMenuItem.Tag = "(AL|AK|AZ|AR|CA|CO|CT|DE|FL|GA|HI|ID|IL|IN|IA|KS|KY|LA|ME|MD|MA|MI|MN|MS|MO|MT|NE|NV|NH|NJ|NM|NY|NC|ND|OH|OK|OR|PA|RI|SC|SD|TN|TX|UT|VT|VA|WA|WV|WI|WY)";
            resources.ApplyResources(usStateCodeMenuItem, "usStateCodeMenuItem");
            usStateCodeMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // usStateNameMenuItem
            // 
            usStateNameMenuItem.Index = 24;
            usStateNameMenuItem.Tag = "$\"States.txt\"";
            resources.ApplyResources(usStateNameMenuItem, "usStateNameMenuItem");
            usStateNameMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // titleMenuItem
            // 
            titleMenuItem.Index = 21;
            titleMenuItem.Tag = "(Mr|Mrs|Miss|Ms|Dr)(\\.?)";
            resources.ApplyResources(titleMenuItem, "titleMenuItem");
            titleMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // urlMenuItem
            // 
            urlMenuItem.Index = 25;
            urlMenuItem.Tag = "http://[a-z]{3,5}\\.(com|net|de|fr|co.uk|no|es)/[a-z]{1,3}[0-9]{0,2}/([a-z]{5})";
            resources.ApplyResources(urlMenuItem, "urlMenuItem");
            urlMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // usCityMenuItem
            // 
            usCityMenuItem.Index = 22;
            usCityMenuItem.Tag = "$\"Cities.txt\"";
            resources.ApplyResources(usCityMenuItem, "usCityMenuItem");
            usCityMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // zipCodeMenuItem
            // 
            zipCodeMenuItem.Index = 26;
            zipCodeMenuItem.Tag = "[0-9]{5}";
            resources.ApplyResources(zipCodeMenuItem, "zipCodeMenuItem");
            zipCodeMenuItem.Click += new System.EventHandler(this.contextMenu_Click);
            // 
            // presetsButton
            // 
            resources.ApplyResources(this.presetsButton, "presetsButton");
            this.presetsButton.Name = "presetsButton";
            this.presetsButton.UseVisualStyleBackColor = true;
            this.presetsButton.Click += new System.EventHandler(this.presetsButton_Click);
            this.presetsButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.presetsButton_KeyDown);
            // 
            // expressionTextBox
            // 
            resources.ApplyResources(this.expressionTextBox, "expressionTextBox");
            this.expressionTextBox.Name = "expressionTextBox";
            this.expressionTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.expressionTextBox_KeyDown);
            this.expressionTextBox.Leave += new System.EventHandler(this.expressionTextBox_Leave);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            accountMenuItem,
            addressMenuItem,
            businessSectorMenuItem,
            categoryMenuItem,
            companyMenuItem,
            contactTitleMenuItem,
            countryMenuItem,
            ccDateMenuItem,
            ccTypeMenuItem,
            ccNumberMenuItem,
            currencyMenuItem,
            emailMenuItem,
            fileExtensionMenuItem,
            filenameMenuItem,
            filePathMenuItem,
            nameFullMenuItem,
            nameFirstMenuItem,
            nameLastMenuItem,
            nicknameMenuItem,
            phoneNumberMenuItem,
            productNameMenuItem,
            titleMenuItem,
            usCityMenuItem,
            usStateCodeMenuItem,
            usStateNameMenuItem,
            urlMenuItem,
            zipCodeMenuItem});
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.presetsButton);
            this.Controls.Add(this.expressionTextBox);
            this.Controls.Add(expressionLabel);
            this.Name = "RegexpDesigner";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion InitializeComponent
    }
}
