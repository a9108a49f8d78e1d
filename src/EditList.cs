/*
 * Shows a borderless modal dialog in which the user steps through a list and picks an entry, then
 * hands back the chosen index. OnResize works out the dialog size and offsets and stores them in
 * the shared MyGlobal.Cfg. ShowEditList reads those values to place the form, rebuilds every
 * control from scratch, blocks in ShowDialog and returns the DialogResult. The arrow buttons and
 * OK copy the list's current value into MyListIndex, and callers read it through GetListIndex once
 * ShowEditList has returned. Every method dereferences MyGlobal.Cfg, so the Global passed to the
 * constructor must not be null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;

namespace WELDEREN {
  public partial class EditList : Form {
    /// <summary>
    /// Starts as the AListIndex passed to ShowEditList and is overwritten by each arrow click and
    /// by OK. After Abort it still holds whatever the last arrow click left, so it is not
    /// necessarily the starting index.
    /// </summary>
    private int MyListIndex;
    public bool ResizeIt = false;
    private Global MyGlobal;

    /// <summary>
    /// ibUp and ibDn move the list by one entry; ibUp1 and ibDn1 move it by twenty.
    /// </summary>
    private ImageButton ibAbort, ibOK, ibTitle, ibDetails, ibList;
    private ImageButton ibUp, ibDn, ibUp1, ibDn1;

    /// <summary>
    /// OnResize reads MyGlobal.Cfg, and InitializeComponent sets the form's size, which can raise a
    /// resize, so MyGlobal is assigned first.
    /// </summary>
    public EditList(Global AGlobal) {
      MyGlobal = AGlobal;
      InitializeComponent();
    }

    /// <summary>
    /// Fits the dialog into the primary working area, capped by Cfg.ScreenX/ScreenY and then by
    /// 640x480 in landscape or 480x640 in portrait. Example: a 1920x1040 area with larger caps
    /// gives AX=640, AY=480, OX=(1920-640)/2=640, OY=(1040-480)/2=280.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      int AX, AY, AL, AT, OX, OY;

      AL = Screen.PrimaryScreen.WorkingArea.Left;
      AT = Screen.PrimaryScreen.WorkingArea.Top;
      AX = Screen.PrimaryScreen.WorkingArea.Width;
      AY = Screen.PrimaryScreen.WorkingArea.Height;

      // Configured screen limits cap the working area before the fixed dialog size is applied.
      if (AX > MyGlobal.Cfg.ScreenX) {
        AX = MyGlobal.Cfg.ScreenX;
      }
      if (AY > MyGlobal.Cfg.ScreenY) {
        AY = MyGlobal.Cfg.ScreenY;
      }
      // A square area (AX == AY) falls into the portrait branch.
      if (AX > AY) {
        if (AX >= 640) {
          AX = 640;
        }
        if (AY >= 480) {
          AY = 480;
        }
      }
      else {
        if (AX >= 480) {
          AX = 480;
        }
        if (AY >= 640) {
          AY = 640;
        }
      }

      // Offsets are taken from the full working area, not from the capped AX/AY, so the dialog is
      // centred in the real working area even when ScreenX or ScreenY is smaller.
      OX = (Screen.PrimaryScreen.WorkingArea.Width - AX) / 2;
      OY = (Screen.PrimaryScreen.WorkingArea.Height - AY) / 2;
      // Cfg is written only when the size or the working-area origin has changed. Otherwise the
      // earlier OX/OY stay, including any values set by the NewLeft/NewTop overrides below.
      if ((AX != MyGlobal.Cfg.X) || (AY != MyGlobal.Cfg.Y) || (AL != MyGlobal.Cfg.L) || (AT != MyGlobal.Cfg.T)) {
        MyGlobal.Cfg.X = AX;
        MyGlobal.Cfg.Y = AY;
        MyGlobal.Cfg.L = AL;
        MyGlobal.Cfg.T = AT;
        MyGlobal.Cfg.OX = OX;
        MyGlobal.Cfg.OY = OY;
      }
      // A NewLeft other than -1 sets an absolute position: OX takes it and L is zeroed, so the
      // location L+OX that ShowEditList computes equals NewLeft exactly. NewTop is handled the
      // same way below.
      if (MainFrm.NewLeft != -1) {
        MyGlobal.Cfg.OX = MainFrm.NewLeft;
        MyGlobal.Cfg.L = 0;
      }
      if (MainFrm.NewTop != -1) {
        MyGlobal.Cfg.OY = MainFrm.NewTop;
        MyGlobal.Cfg.T = 0;
      }
    }
    /// <summary>
    /// ATitle and AComment fill the two header rows, AList becomes the list control's text, and
    /// AListIndex is preselected. Returns OK or Abort from the button handlers; the chosen index is
    /// then read with GetListIndex.
    /// </summary>
    public DialogResult ShowEditList(string ATitle, string AComment, string AList, int AListIndex) {
      Color CL, CDIFF, CFORE, CBACK;

      CL = Color.White;
      CDIFF = Color.Black;
      CFORE = Color.White;
      CBACK = Color.Black;
      this.ForeColor = CL;
      this.BackColor = CDIFF;

      // Statics

      this.Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
      // Size and location come from values OnResize stored, so they reflect the last resize.
      this.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);

      // Each call rebuilds all controls, so repeated calls do not stack duplicates on the form.
      this.Controls.Clear();

      // Four 2-pixel panels in the line colour draw a frame: left, top, bottom and right edges, in
      // that order.
      Panel MyPanel = new Panel();
      MyPanel.Location = new Point(0, 0);
      MyPanel.Size = new Size(2, MyGlobal.Cfg.Y);
      MyPanel.BackColor = CL;
      this.Controls.Add(MyPanel);

      // oben
      MyPanel = new Panel();
      MyPanel.Location = new Point(0, 0);
      MyPanel.Size = new Size(MyGlobal.Cfg.X, 2);
      MyPanel.BackColor = CL;
      this.Controls.Add(MyPanel);

      // unten
      MyPanel = new Panel();
      MyPanel.Location = new Point(0, MyGlobal.Cfg.Y - 2);
      MyPanel.Size = new Size(MyGlobal.Cfg.X, 2);
      MyPanel.BackColor = CL;
      this.Controls.Add(MyPanel);

      MyPanel = new Panel();
      MyPanel.Location = new Point(MyGlobal.Cfg.X - 2, 0);
      MyPanel.Size = new Size(2, MyGlobal.Cfg.Y);
      MyPanel.BackColor = CL;
      this.Controls.Add(MyPanel);

      MyListIndex = AListIndex;

      // Vertical layout: title at y 4 to 24, comment at 28 to 48, list from 56 down to Y-34, and
      // the button row at Y-34, 30 high, leaving 4 pixels above the bottom frame.
      ibTitle = new ImageButton(true, false, null, MyGlobal);
      ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
      ibTitle.Location = new Point(4, 4);
      ibTitle.Text = ATitle;
      this.Text = ATitle;
      ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
      ibTitle.Border = false;
      ibTitle.ImageAlign = "center";
      ibTitle.SetColors(CL, CDIFF, CFORE, CBACK);
      this.Controls.Add(ibTitle);

      ibDetails = new ImageButton(false, false, null, MyGlobal);
      ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, 20);
      ibDetails.Location = new Point(4, 28);
      ibDetails.Text = AComment;
      ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
      ibDetails.Border = false;
      ibDetails.ImageAlign = "note";
      ibDetails.SetColors(CL, CDIFF, CFORE, CBACK);
      this.Controls.Add(ibDetails);

      // The right-hand group is OK at X-74, then Up at X-148, then Up1 at X-222. The left-hand
      // group is Abort at 4, Dn at 82 and Dn1 at 156.
      ibOK = new ImageButton(true, false, null, MyGlobal);
      ibOK.Size = new Size(70, 30);
      ibOK.Location = new Point(MyGlobal.Cfg.X - 74, MyGlobal.Cfg.Y - 34);
      ibOK.Text = "OK";
      ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibOK.Border = true;
      ibOK.SetColors(CL, CDIFF, CFORE, CBACK);
      ibOK.Click += new EventHandler(ibOK_Click);
      // An optional skin image is looked up first in the SYMBOLS subfolder of STDPATH and then in
      // STDPATH itself. If it is found and loads, it replaces the drawn border; if Bitmap throws,
      // the image is cleared and the border stays. Each button below repeats this block.
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibOK.MyButtonImage = new Bitmap(MFile);
            ibOK.Border = false;
          }
          catch {
            ibOK.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibOK);

      ibAbort = new ImageButton(true, false, null, MyGlobal);
      ibAbort.Size = new Size(70, 30);
      ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 34);
      ibAbort.Text = "Cancel";
      // The label is chosen by the Language setting; any value other than GERMAN keeps the English
      // text.
      if (MyGlobal.Cfg.Language == "GERMAN") {
        ibAbort.Text = "Abbr";
      }
      ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibAbort.Border = true;
      ibAbort.SetColors(CL, CDIFF, CFORE, CBACK);
      ibAbort.Click += new EventHandler(ibAbort_Click);
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage));
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage));
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibAbort.MyButtonImage = new Bitmap(MFile);
            ibAbort.Border = false;
          }
          catch {
            ibAbort.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibAbort);

      ibUp = new ImageButton(true, false, null, MyGlobal);
      ibUp.Size = new Size(70, 30);
      ibUp.Location = new Point(MyGlobal.Cfg.X - 148, MyGlobal.Cfg.Y - 34);
      ibUp.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibUp.Border = true;
      ibUp.SetColors(CL, CDIFF, CFORE, CBACK);
      // Arrow icons are embedded resources whose names are prefixed with Cfg.AssemblyName, so that
      // name must match the assembly's resource namespace.
      ibUp.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.IcoPfeilAufA32x32.bmp"));
      ibUp.Click += new EventHandler(ibUp_Click);
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibUp.MyButtonImage = new Bitmap(MFile);
            ibUp.Border = false;
          }
          catch {
            ibUp.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibUp);

      ibDn = new ImageButton(true, false, null, MyGlobal);
      ibDn.Size = new Size(70, 30);
      ibDn.Location = new Point(82, MyGlobal.Cfg.Y - 34);
      ibDn.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibDn.Border = true;
      ibDn.SetColors(CL, CDIFF, CFORE, CBACK);
      ibDn.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.IcoPfeilAbA32x32.bmp"));
      ibDn.Click += new EventHandler(ibDn_Click);
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibDn.MyButtonImage = new Bitmap(MFile);
            ibDn.Border = false;
          }
          catch {
            ibDn.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibDn);

      ibUp1 = new ImageButton(true, false, null, MyGlobal);
      ibUp1.Size = new Size(70, 30);
      ibUp1.Location = new Point(MyGlobal.Cfg.X - 222, MyGlobal.Cfg.Y - 34);
      ibUp1.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibUp1.Border = true;
      ibUp1.SetColors(CL, CDIFF, CFORE, CBACK);
      ibUp1.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.IcoPfeilAufB32x32.bmp"));
      ibUp1.Click += new EventHandler(ibUp1_Click);
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibUp1.MyButtonImage = new Bitmap(MFile);
            ibUp1.Border = false;
          }
          catch {
            ibUp1.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibUp1);

      ibDn1 = new ImageButton(true, false, null, MyGlobal);
      ibDn1.Size = new Size(70, 30);
      ibDn1.Location = new Point(156, MyGlobal.Cfg.Y - 34);
      ibDn1.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibDn1.Border = true;
      ibDn1.SetColors(CL, CDIFF, CFORE, CBACK);
      ibDn1.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.IcoPfeilAbB32x32.bmp"));
      ibDn1.Click += new EventHandler(ibDn1_Click);
      if (MyGlobal.Cfg.ButtonImage != "") {
        String SFile, MFile;
        MFile = "";
        SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
        if (File.Exists(SFile)) {
          MFile = SFile;
        }
        else {
          SFile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
          if (File.Exists(SFile)) {
            MFile = SFile;
          }
        }
        if (MFile != "") {
          try {
            ibDn1.MyButtonImage = new Bitmap(MFile);
            ibDn1.Border = false;
          }
          catch {
            ibDn1.MyButtonImage = null;
          }
        }
      }
      this.Controls.Add(ibDn1);

      // The list control fills the space between the header rows and the button row. With a
      // 640x480 dialog it is 632 wide and 480-34-56=390 high.
      ibList = new ImageButton(true, true, null, MyGlobal);
      ibList.Size = new Size(MyGlobal.Cfg.X - 8, MyGlobal.Cfg.Y - 34 - 56);
      ibList.Location = new Point(4, 56);
      // BorderX and BorderY are inner margins inside the list control.
      ibList.BorderX = 12;
      ibList.BorderY = 25;
      ibList.Text = AList;
      ibList.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
      ibList.ImageAlign = "LIST";
      ibList.Border = true;
      ibList.SetColors(CL, CDIFF, CFORE, CBACK);
      // Preselects the starting entry, so a cancelled dialog shows it unchanged.
      ibList.SetValue(MyListIndex);
      this.Controls.Add(ibList);

      // ShowDialog blocks until a button handler sets DialogResult and closes the form. The timer
      // runs only while the dialog is open.
      timer1.Enabled = true;
      ShowDialog();
      timer1.Enabled = false;
      return this.DialogResult;

    }
    /// <summary>
    /// Meaningful after ShowEditList returns, and normally read when it returned OK.
    /// </summary>
    public int GetListIndex() {
      return MyListIndex;
    }
    /// <summary>
    /// OK copies the list's current value into MyListIndex before closing, so a selection changed
    /// inside the list control itself is also picked up.
    /// </summary>
    private void ibOK_Click(object sender,EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      // DblValue is a double, and the cast truncates toward zero.
      MyListIndex = (int) ibList.DblValue;
      this.DialogResult = DialogResult.OK;
      this.Close();
    }
    /// <summary>
    /// Cancel closes the form without reading the list, so MyListIndex keeps its last value.
    /// </summary>
    private void ibAbort_Click(object sender, EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      this.DialogResult = DialogResult.Abort;
      this.Close();
    }
    /// <summary>
    /// Steps back one entry and syncs MyListIndex straight away, so it always matches the list
    /// after each arrow click.
    /// </summary>
    private void ibUp_Click(object sender, EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      ibList.PrevList();
      MyListIndex = (int)ibList.DblValue;
    }
    private void ibDn_Click(object sender, EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      ibList.NextList();
      MyListIndex = (int)ibList.DblValue;
    }
    /// <summary>
    /// Twenty single steps make a page move. What happens at the start of the list is left to
    /// PrevList.
    /// </summary>
    private void ibUp1_Click(object sender, EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      for (int i = 0; i < 20; ++i) {
        ibList.PrevList();
      }
      MyListIndex = (int)ibList.DblValue;
    }
    /// <summary>
    /// Twenty NextList calls make a page move forward; the end of the list is handled inside
    /// NextList.
    /// </summary>
    private void ibDn1_Click(object sender, EventArgs e) {
      if (MyGlobal.Cfg.DoClick) {
        MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
      }
      for (int i = 0; i < 20; ++i) {
        ibList.NextList();
      }
      MyListIndex = (int)ibList.DblValue;
    }
    private void timer1_Tick(object sender, EventArgs e) {
    }
    /// <summary>
    /// Also stops the timer if the form is closed by some path other than the two buttons.
    /// </summary>
    private void EditList_Closed(object sender, EventArgs e) {
      timer1.Enabled = false;
    }
  }
}
