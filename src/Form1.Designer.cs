namespace ethdataaktar {
  partial class Form1 {
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing ) {
      if( disposing && ( components != null ) ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.timer1 = new System.Windows.Forms.Timer( this.components );
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.button1 = new System.Windows.Forms.Button();
      this.progressBar1 = new System.Windows.Forms.ProgressBar();
      this.label1 = new System.Windows.Forms.Label();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.button2 = new System.Windows.Forms.Button();
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.listBox2 = new System.Windows.Forms.ListBox();
      ( (System.ComponentModel.ISupportInitialize)( this.dataGridView1 ) ).BeginInit();
      this.SuspendLayout();
      // 
      // timer1
      // 
      this.timer1.Interval = 30;
      this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
      // 
      // dataGridView1
      // 
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2} );
      this.dataGridView1.Location = new System.Drawing.Point( 2, 12 );
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.Size = new System.Drawing.Size( 129, 238 );
      this.dataGridView1.TabIndex = 1;
      // 
      // Column1
      // 
      this.Column1.HeaderText = "ip";
      this.Column1.Name = "Column1";
      this.Column1.Width = 95;
      // 
      // Column2
      // 
      this.Column2.HeaderText = "id";
      this.Column2.Name = "Column2";
      this.Column2.Width = 30;
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point( 159, 267 );
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size( 107, 28 );
      this.button1.TabIndex = 2;
      this.button1.Text = "DATA İNDİR";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler( this.button1_Click_1 );
      // 
      // progressBar1
      // 
      this.progressBar1.Location = new System.Drawing.Point( 2, 251 );
      this.progressBar1.Maximum = 4;
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new System.Drawing.Size( 346, 10 );
      this.progressBar1.TabIndex = 3;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point( 2, 298 );
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size( 346, 21 );
      this.label1.TabIndex = 4;
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // listBox1
      // 
      this.listBox1.BackColor = System.Drawing.SystemColors.InactiveCaption;
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point( 137, 12 );
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size( 211, 160 );
      this.listBox1.TabIndex = 5;
      // 
      // button2
      // 
      this.button2.Location = new System.Drawing.Point( 273, 267 );
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size( 75, 28 );
      this.button2.TabIndex = 6;
      this.button2.Text = "ÇIK";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler( this.button2_Click );
      // 
      // textBox1
      // 
      this.textBox1.Location = new System.Drawing.Point( 2, 272 );
      this.textBox1.Name = "textBox1";
      this.textBox1.Size = new System.Drawing.Size( 41, 20 );
      this.textBox1.TabIndex = 7;
      this.textBox1.Text = "10";
      this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.textBox1.Visible = false;
      // 
      // listBox2
      // 
      this.listBox2.BackColor = System.Drawing.SystemColors.InactiveCaption;
      this.listBox2.FormattingEnabled = true;
      this.listBox2.Location = new System.Drawing.Point( 137, 178 );
      this.listBox2.Name = "listBox2";
      this.listBox2.Size = new System.Drawing.Size( 211, 69 );
      this.listBox2.TabIndex = 9;
      // 
      // Form1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size( 360, 320 );
      this.Controls.Add( this.listBox2 );
      this.Controls.Add( this.textBox1 );
      this.Controls.Add( this.button2 );
      this.Controls.Add( this.listBox1 );
      this.Controls.Add( this.label1 );
      this.Controls.Add( this.progressBar1 );
      this.Controls.Add( this.button1 );
      this.Controls.Add( this.dataGridView1 );
      this.Name = "Form1";
      this.Text = "PT601-Transfer V:11.11-MELVOVIK";
      this.Load += new System.EventHandler( this.Form1_Load );
      ( (System.ComponentModel.ISupportInitialize)( this.dataGridView1 ) ).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();

    }

    #endregion

    public delegate void AddTolstDiscoveredDevices( object o );

    public delegate void AsyncCallback( System.IAsyncResult ar );

    private System.Windows.Forms.Timer timer1;
    private System.Windows.Forms.DataGridView dataGridView1;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.ProgressBar progressBar1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ListBox listBox1;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.ListBox listBox2;
  }
}
