namespace Updater.UIElements
{
  partial class UpdaterForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.prgBar = new System.Windows.Forms.ProgressBar();
      this.lblZero = new System.Windows.Forms.Label();
      this.lblFull = new System.Windows.Forms.Label();
      this.lblAction = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // prgBar
      // 
      this.prgBar.Location = new System.Drawing.Point(39, 12);
      this.prgBar.Name = "prgBar";
      this.prgBar.Size = new System.Drawing.Size(328, 23);
      this.prgBar.TabIndex = 0;
      // 
      // lblZero
      // 
      this.lblZero.AutoSize = true;
      this.lblZero.Location = new System.Drawing.Point(12, 17);
      this.lblZero.Name = "lblZero";
      this.lblZero.Size = new System.Drawing.Size(21, 13);
      this.lblZero.TabIndex = 1;
      this.lblZero.Text = "0%";
      // 
      // lblFull
      // 
      this.lblFull.AutoSize = true;
      this.lblFull.Location = new System.Drawing.Point(373, 17);
      this.lblFull.Name = "lblFull";
      this.lblFull.Size = new System.Drawing.Size(33, 13);
      this.lblFull.TabIndex = 2;
      this.lblFull.Text = "100%";
      // 
      // lblAction
      // 
      this.lblAction.AutoSize = true;
      this.lblAction.Location = new System.Drawing.Point(47, 42);
      this.lblAction.Name = "lblAction";
      this.lblAction.Size = new System.Drawing.Size(52, 13);
      this.lblAction.TabIndex = 3;
      this.lblAction.Text = "Starting...";
      // 
      // UpdaterForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(426, 70);
      this.Controls.Add(this.lblAction);
      this.Controls.Add(this.lblFull);
      this.Controls.Add(this.lblZero);
      this.Controls.Add(this.prgBar);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.Name = "UpdaterForm";
      this.Text = "Updater";
      this.Load += new System.EventHandler(this.UpdaterForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.ProgressBar prgBar;
    private System.Windows.Forms.Label lblZero;
    private System.Windows.Forms.Label lblFull;
    private System.Windows.Forms.Label lblAction;
  }
}
