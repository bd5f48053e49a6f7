/*
 * Fills a read-only three-column grid with one row per entry of the dictionary it is given. On
 * close it removes its serial number from MainForm.SerialNumToDevChargerSummaryForm.
 */
using NVDataImporter;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataAnalysis
{
    /// <summary>
    /// Developer-level charger summary: every NVS field with its value and whether its CRC passed.
    /// </summary>
    public class DevChargerSummaryForm : Form
    {
        private string serialNum;

        public DevChargerSummaryForm(string serialNum, Dictionary<string, Tuple<CIDManageNVS.NewNVSParam_t, string, bool>> fieldValueToDisplay) {
            InitializeComponent();
            this.serialNum = serialNum;
            // Rows follow the dictionary's enumeration order. Item2 is the value shown and Item3
            // picks Passed or Failed; Item1 is not read here.
            foreach (string id in fieldValueToDisplay.Keys) {
                Tuple<CIDManageNVS.NewNVSParam_t, string, bool> paramValueCrc = fieldValueToDisplay[id];
                summaryDataGridView.Rows.Add(id, paramValueCrc.Item2, paramValueCrc.Item3 ? "Passed" : "Failed");
            }
        }

        private void DevChargerSummaryForm_FormClosed(object sender, FormClosedEventArgs e) {
            // Lets the main form open this charger's summary again.
            MainForm.SerialNumToDevChargerSummaryForm.Remove(serialNum);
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
            this.summaryDataGridView.Columns.Add("Id", "NVS Field");
            this.summaryDataGridView.Columns.Add("Value", "Value");
            this.summaryDataGridView.Columns.Add("CRC", "CRC");
            this.summaryDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryDataGridView.Name = "summaryDataGridView";
            this.summaryDataGridView.ReadOnly = true;
            this.summaryDataGridView.RowHeadersVisible = false;
            // 
            // DevChargerSummaryForm
            // 
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.summaryDataGridView);
            this.Name = "DevChargerSummaryForm";
            this.Text = "Charger Summary";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DevChargerSummaryForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.summaryDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
