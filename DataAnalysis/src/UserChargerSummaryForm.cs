/*
 * Builds a read-only two-column grid whose title carries the charger's serial number, with one row
 * per dictionary entry. On close it removes that serial number from
 * MainForm.SerialNumToUserChargerSummaryForm.
 */
using NVDataImporter;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// User-level charger summary: each NVS field with its value; a value whose CRC failed is left
    /// out.
    /// </summary>
    public class UserChargerSummaryForm : Form
    {
        private string serialNum;

        public UserChargerSummaryForm(string serialNum, Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> fieldValueToDisplay) {
            InitializeComponent();
            this.serialNum = serialNum;
            this.Text += " for " + serialNum;
            foreach (string id in fieldValueToDisplay.Keys) {
                Tuple<CIDManageNVS.NewNVSParam_t, string, bool> paramValueCrc = fieldValueToDisplay[id];
                // A field whose CRC failed (Item3 false) still gets a row, but its value cell is
                // empty. Item1 is not read.
                summaryDataGridView.Rows.Add(id, paramValueCrc.Item3 ? paramValueCrc.Item2 : "");
            }
        }

        private void UserChargerSummaryForm_FormClosed(object sender, FormClosedEventArgs e) {
            // Lets the main form open this charger's summary again.
            MainForm.SerialNumToUserChargerSummaryForm.Remove(serialNum);
        }

        // Designer
        private System.Windows.Forms.DataGridView summaryDataGridView;

        private void InitializeComponent() {
            this.summaryDataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.summaryDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // summaryDataGridView
            // 
            this.summaryDataGridView.AllowUserToAddRows = false;
            this.summaryDataGridView.AllowUserToDeleteRows = false;
            this.summaryDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.summaryDataGridView.Columns.Add("Id", "Charger Setting");
            this.summaryDataGridView.Columns.Add("Value", "Value");
            this.summaryDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryDataGridView.Name = "summaryDataGridView";
            this.summaryDataGridView.ReadOnly = true;
            this.summaryDataGridView.RowHeadersVisible = false;
            // 
            // UserChargerSummaryForm
            // 
            this.ClientSize = new System.Drawing.Size(500, 400);
            this.Controls.Add(this.summaryDataGridView);
            this.Name = "UserChargerSummaryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Charger Summary";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UserChargerSummaryForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.summaryDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
