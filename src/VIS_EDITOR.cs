/*
 * Edits one scene from the shared scene list in MyGlobal and the button entries inside it, through
 * four tab pages. The constructor finds the scene by name, the Load handler fills the scene tabs,
 * and UpdateObject fills the object tabs from a chosen ImageButton and makes it the current
 * button. UpdateScene writes back only the values on the selected tab, into the entry, the scene
 * and MyGlobal.MyScenes, and then refreshes the object fields. Update, Delete, Copy and Pos then
 * ask MainFrm.ActualScene to close and open the scene named in the Scene box. Save writes all
 * scenes through MyGlobal, and expression-like fields open an ExprEditor when double-clicked.
 */
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System;

namespace WELDEREN
{
    public class VIS_EDITOR : Form
    {
        /// <summary>
        /// Shared program state: its MyScenes list holds the scenes this form reads and writes
        /// back, and it also performs saving, position updates and configuration reloads.
        /// </summary>
        Global MyGlobal;
        /// <summary>
        /// Scene being edited, found by name in the constructor; stays null when no scene in
        /// MyGlobal.MyScenes has that name, and UpdateScene then changes nothing.
        /// </summary>
        NewSceneStruct MyScene;
        /// <summary>
        /// Button last passed to UpdateObject; null until then, which makes Delete and Copy return
        /// early and makes UpdateScene skip the entry part.
        /// </summary>
        ImageButton MyButton;
        /// <summary>
        /// Position of MyScene in MyGlobal.MyScenes, used to store the edited scene back into the
        /// same slot; keeps its default 0 when no scene matched.
        /// </summary>
        int MySceneIndex;

        /// <summary>
        /// Disposes the designer component container together with the form when called with
        /// disposing true, then lets the base Form release its own resources.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VIS_EDITOR));
            this.button1 = new System.Windows.Forms.Button();
            this.VIS = new System.Windows.Forms.TabControl();
            this.tabScene = new System.Windows.Forms.TabPage();
            this.button7 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.sGapY = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.sGapX = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.sBorderY = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.sBorderX = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.sFrame = new System.Windows.Forms.NumericUpDown();
            this.label17 = new System.Windows.Forms.Label();
            this.sMaxY = new System.Windows.Forms.NumericUpDown();
            this.sMaxX = new System.Windows.Forms.NumericUpDown();
            this.sPageTimeout = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.sBtnImage = new System.Windows.Forms.TextBox();
            this.sImage = new System.Windows.Forms.TextBox();
            this.sLinkHome = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.sLinkBack = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.sCaption = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.sTemplate = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.sScene = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabSceneAttributes = new System.Windows.Forms.TabPage();
            this.sTextFontName = new System.Windows.Forms.Label();
            this.sCaptionFontName = new System.Windows.Forms.Label();
            this.spTextColor = new System.Windows.Forms.Panel();
            this.button5 = new System.Windows.Forms.Button();
            this.spCaptionColor = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.spBackColor = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.spForeColor = new System.Windows.Forms.Panel();
            this.scForeColor = new System.Windows.Forms.Button();
            this.tabObject = new System.Windows.Forms.TabPage();
            this.button10 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.enButton = new System.Windows.Forms.TextBox();
            this.enH = new System.Windows.Forms.NumericUpDown();
            this.enW = new System.Windows.Forms.NumericUpDown();
            this.enY = new System.Windows.Forms.NumericUpDown();
            this.enX = new System.Windows.Forms.NumericUpDown();
            this.button2 = new System.Windows.Forms.Button();
            this.enOriginalName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.enName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabObject1 = new System.Windows.Forms.TabPage();
            this.label34 = new System.Windows.Forms.Label();
            this.oHeaderColorChange = new System.Windows.Forms.TextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.oVisible = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.oForeColor = new System.Windows.Forms.TextBox();
            this.label32 = new System.Windows.Forms.Label();
            this.oBackColor = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.oForeColorChange = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.oBackColorChange = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.oStaticHeader = new System.Windows.Forms.TextBox();
            this.button12 = new System.Windows.Forms.Button();
            this.button11 = new System.Windows.Forms.Button();
            this.label27 = new System.Windows.Forms.Label();
            this.oImageChange = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.oImage = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.oExpression = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.oSetValue = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.oHeader = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.oCaptionTop = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.oCaption = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.oOnStart = new System.Windows.Forms.TextBox();
            this.sForeColor = new System.Windows.Forms.ColorDialog();
            this.sBackColor = new System.Windows.Forms.ColorDialog();
            this.sCaptionFont = new System.Windows.Forms.FontDialog();
            this.sTextFont = new System.Windows.Forms.FontDialog();
            this.sImageFile = new System.Windows.Forms.OpenFileDialog();
            this.button13 = new System.Windows.Forms.Button();
            this.button14 = new System.Windows.Forms.Button();
            this.VIS.SuspendLayout();
            this.tabScene.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sGapY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sGapX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sBorderY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sBorderX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sFrame)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sMaxY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sMaxX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sPageTimeout)).BeginInit();
            this.tabSceneAttributes.SuspendLayout();
            this.tabObject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.enH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enX)).BeginInit();
            this.tabObject1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(943, 49);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(71, 58);
            this.button1.TabIndex = 16;
            this.button1.Text = "Update";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // VIS
            // 
            this.VIS.Controls.Add(this.tabScene);
            this.VIS.Controls.Add(this.tabSceneAttributes);
            this.VIS.Controls.Add(this.tabObject);
            this.VIS.Controls.Add(this.tabObject1);
            this.VIS.Location = new System.Drawing.Point(3, 0);
            this.VIS.Name = "VIS";
            this.VIS.SelectedIndex = 0;
            this.VIS.Size = new System.Drawing.Size(934, 265);
            this.VIS.TabIndex = 20;
            // 
            // tabScene
            // 
            this.tabScene.Controls.Add(this.button7);
            this.tabScene.Controls.Add(this.button6);
            this.tabScene.Controls.Add(this.sGapY);
            this.tabScene.Controls.Add(this.label20);
            this.tabScene.Controls.Add(this.sGapX);
            this.tabScene.Controls.Add(this.label21);
            this.tabScene.Controls.Add(this.sBorderY);
            this.tabScene.Controls.Add(this.label19);
            this.tabScene.Controls.Add(this.sBorderX);
            this.tabScene.Controls.Add(this.label18);
            this.tabScene.Controls.Add(this.sFrame);
            this.tabScene.Controls.Add(this.label17);
            this.tabScene.Controls.Add(this.sMaxY);
            this.tabScene.Controls.Add(this.sMaxX);
            this.tabScene.Controls.Add(this.sPageTimeout);
            this.tabScene.Controls.Add(this.label16);
            this.tabScene.Controls.Add(this.label14);
            this.tabScene.Controls.Add(this.label15);
            this.tabScene.Controls.Add(this.sBtnImage);
            this.tabScene.Controls.Add(this.sImage);
            this.tabScene.Controls.Add(this.sLinkHome);
            this.tabScene.Controls.Add(this.label11);
            this.tabScene.Controls.Add(this.sLinkBack);
            this.tabScene.Controls.Add(this.label10);
            this.tabScene.Controls.Add(this.sCaption);
            this.tabScene.Controls.Add(this.label9);
            this.tabScene.Controls.Add(this.sTemplate);
            this.tabScene.Controls.Add(this.label8);
            this.tabScene.Controls.Add(this.sScene);
            this.tabScene.Controls.Add(this.label1);
            this.tabScene.Location = new System.Drawing.Point(4, 22);
            this.tabScene.Name = "tabScene";
            this.tabScene.Padding = new System.Windows.Forms.Padding(3);
            this.tabScene.Size = new System.Drawing.Size(926, 239);
            this.tabScene.TabIndex = 0;
            this.tabScene.Text = "Scene";
            this.tabScene.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(381, 51);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(62, 23);
            this.button7.TabIndex = 54;
            this.button7.Text = "Image";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(381, 76);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(62, 23);
            this.button6.TabIndex = 53;
            this.button6.Text = "BtnImage";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // sGapY
            // 
            this.sGapY.Location = new System.Drawing.Point(862, 83);
            this.sGapY.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sGapY.Name = "sGapY";
            this.sGapY.Size = new System.Drawing.Size(54, 20);
            this.sGapY.TabIndex = 52;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(811, 86);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(34, 13);
            this.label20.TabIndex = 51;
            this.label20.Text = "GapY";
            // 
            // sGapX
            // 
            this.sGapX.Location = new System.Drawing.Point(862, 57);
            this.sGapX.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sGapX.Name = "sGapX";
            this.sGapX.Size = new System.Drawing.Size(54, 20);
            this.sGapX.TabIndex = 50;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(811, 60);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(34, 13);
            this.label21.TabIndex = 49;
            this.label21.Text = "GapX";
            // 
            // sBorderY
            // 
            this.sBorderY.Location = new System.Drawing.Point(862, 32);
            this.sBorderY.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sBorderY.Name = "sBorderY";
            this.sBorderY.Size = new System.Drawing.Size(54, 20);
            this.sBorderY.TabIndex = 48;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(811, 35);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(45, 13);
            this.label19.TabIndex = 47;
            this.label19.Text = "BorderY";
            // 
            // sBorderX
            // 
            this.sBorderX.Location = new System.Drawing.Point(862, 6);
            this.sBorderX.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sBorderX.Name = "sBorderX";
            this.sBorderX.Size = new System.Drawing.Size(54, 20);
            this.sBorderX.TabIndex = 46;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(811, 9);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(45, 13);
            this.label18.TabIndex = 45;
            this.label18.Text = "BorderX";
            // 
            // sFrame
            // 
            this.sFrame.Location = new System.Drawing.Point(752, 80);
            this.sFrame.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sFrame.Name = "sFrame";
            this.sFrame.Size = new System.Drawing.Size(54, 20);
            this.sFrame.TabIndex = 44;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(701, 83);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(36, 13);
            this.label17.TabIndex = 43;
            this.label17.Text = "Frame";
            // 
            // sMaxY
            // 
            this.sMaxY.Location = new System.Drawing.Point(752, 30);
            this.sMaxY.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.sMaxY.Name = "sMaxY";
            this.sMaxY.Size = new System.Drawing.Size(54, 20);
            this.sMaxY.TabIndex = 42;
            // 
            // sMaxX
            // 
            this.sMaxX.Location = new System.Drawing.Point(752, 6);
            this.sMaxX.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.sMaxX.Name = "sMaxX";
            this.sMaxX.Size = new System.Drawing.Size(54, 20);
            this.sMaxX.TabIndex = 41;
            // 
            // sPageTimeout
            // 
            this.sPageTimeout.Location = new System.Drawing.Point(752, 56);
            this.sPageTimeout.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.sPageTimeout.Name = "sPageTimeout";
            this.sPageTimeout.Size = new System.Drawing.Size(54, 20);
            this.sPageTimeout.TabIndex = 40;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(701, 59);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(45, 13);
            this.label16.TabIndex = 38;
            this.label16.Text = "Timeout";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(701, 34);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(34, 13);
            this.label14.TabIndex = 36;
            this.label14.Text = "MaxY";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(701, 8);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(34, 13);
            this.label15.TabIndex = 34;
            this.label15.Text = "MaxX";
            // 
            // sBtnImage
            // 
            this.sBtnImage.Location = new System.Drawing.Point(449, 79);
            this.sBtnImage.Name = "sBtnImage";
            this.sBtnImage.Size = new System.Drawing.Size(246, 20);
            this.sBtnImage.TabIndex = 33;
            // 
            // sImage
            // 
            this.sImage.Location = new System.Drawing.Point(449, 53);
            this.sImage.Name = "sImage";
            this.sImage.Size = new System.Drawing.Size(246, 20);
            this.sImage.TabIndex = 31;
            // 
            // sLinkHome
            // 
            this.sLinkHome.Location = new System.Drawing.Point(449, 27);
            this.sLinkHome.Name = "sLinkHome";
            this.sLinkHome.Size = new System.Drawing.Size(246, 20);
            this.sLinkHome.TabIndex = 29;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(380, 30);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(55, 13);
            this.label11.TabIndex = 28;
            this.label11.Text = "LinkHome";
            // 
            // sLinkBack
            // 
            this.sLinkBack.Location = new System.Drawing.Point(449, 5);
            this.sLinkBack.Name = "sLinkBack";
            this.sLinkBack.Size = new System.Drawing.Size(246, 20);
            this.sLinkBack.TabIndex = 27;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(380, 8);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(52, 13);
            this.label10.TabIndex = 26;
            this.label10.Text = "LinkBack";
            // 
            // sCaption
            // 
            this.sCaption.Location = new System.Drawing.Point(71, 55);
            this.sCaption.Name = "sCaption";
            this.sCaption.Size = new System.Drawing.Size(304, 20);
            this.sCaption.TabIndex = 25;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(14, 58);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(43, 13);
            this.label9.TabIndex = 24;
            this.label9.Text = "Caption";
            // 
            // sTemplate
            // 
            this.sTemplate.Location = new System.Drawing.Point(71, 29);
            this.sTemplate.Name = "sTemplate";
            this.sTemplate.Size = new System.Drawing.Size(304, 20);
            this.sTemplate.TabIndex = 22;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(14, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(51, 13);
            this.label8.TabIndex = 21;
            this.label8.Text = "Template";
            // 
            // sScene
            // 
            this.sScene.Location = new System.Drawing.Point(71, 3);
            this.sScene.Name = "sScene";
            this.sScene.Size = new System.Drawing.Size(304, 20);
            this.sScene.TabIndex = 20;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Scene";
            // 
            // tabSceneAttributes
            // 
            this.tabSceneAttributes.Controls.Add(this.sTextFontName);
            this.tabSceneAttributes.Controls.Add(this.sCaptionFontName);
            this.tabSceneAttributes.Controls.Add(this.spTextColor);
            this.tabSceneAttributes.Controls.Add(this.button5);
            this.tabSceneAttributes.Controls.Add(this.spCaptionColor);
            this.tabSceneAttributes.Controls.Add(this.button4);
            this.tabSceneAttributes.Controls.Add(this.spBackColor);
            this.tabSceneAttributes.Controls.Add(this.button3);
            this.tabSceneAttributes.Controls.Add(this.spForeColor);
            this.tabSceneAttributes.Controls.Add(this.scForeColor);
            this.tabSceneAttributes.Location = new System.Drawing.Point(4, 22);
            this.tabSceneAttributes.Name = "tabSceneAttributes";
            this.tabSceneAttributes.Padding = new System.Windows.Forms.Padding(3);
            this.tabSceneAttributes.Size = new System.Drawing.Size(926, 239);
            this.tabSceneAttributes.TabIndex = 2;
            this.tabSceneAttributes.Text = "Scene Attributes";
            this.tabSceneAttributes.UseVisualStyleBackColor = true;
            // 
            // sTextFontName
            // 
            this.sTextFontName.AutoSize = true;
            this.sTextFontName.Location = new System.Drawing.Point(123, 83);
            this.sTextFontName.Name = "sTextFontName";
            this.sTextFontName.Size = new System.Drawing.Size(27, 13);
            this.sTextFontName.TabIndex = 73;
            this.sTextFontName.Text = "Arial";
            // 
            // sCaptionFontName
            // 
            this.sCaptionFontName.AutoSize = true;
            this.sCaptionFontName.Location = new System.Drawing.Point(123, 60);
            this.sCaptionFontName.Name = "sCaptionFontName";
            this.sCaptionFontName.Size = new System.Drawing.Size(27, 13);
            this.sCaptionFontName.TabIndex = 72;
            this.sCaptionFontName.Text = "Arial";
            // 
            // spTextColor
            // 
            this.spTextColor.Location = new System.Drawing.Point(87, 83);
            this.spTextColor.Name = "spTextColor";
            this.spTextColor.Size = new System.Drawing.Size(30, 19);
            this.spTextColor.TabIndex = 71;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(6, 79);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 23);
            this.button5.TabIndex = 70;
            this.button5.Text = "Text";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // spCaptionColor
            // 
            this.spCaptionColor.Location = new System.Drawing.Point(87, 60);
            this.spCaptionColor.Name = "spCaptionColor";
            this.spCaptionColor.Size = new System.Drawing.Size(30, 19);
            this.spCaptionColor.TabIndex = 69;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(6, 56);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 68;
            this.button4.Text = "Caption";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // spBackColor
            // 
            this.spBackColor.Location = new System.Drawing.Point(87, 36);
            this.spBackColor.Name = "spBackColor";
            this.spBackColor.Size = new System.Drawing.Size(30, 19);
            this.spBackColor.TabIndex = 67;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(6, 32);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 66;
            this.button3.Text = "BackColor";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // spForeColor
            // 
            this.spForeColor.Location = new System.Drawing.Point(87, 10);
            this.spForeColor.Name = "spForeColor";
            this.spForeColor.Size = new System.Drawing.Size(30, 19);
            this.spForeColor.TabIndex = 65;
            // 
            // scForeColor
            // 
            this.scForeColor.Location = new System.Drawing.Point(6, 6);
            this.scForeColor.Name = "scForeColor";
            this.scForeColor.Size = new System.Drawing.Size(75, 23);
            this.scForeColor.TabIndex = 64;
            this.scForeColor.Text = "ForeColor";
            this.scForeColor.UseVisualStyleBackColor = true;
            this.scForeColor.Click += new System.EventHandler(this.scForeColor_Click);
            // 
            // tabObject
            // 
            this.tabObject.Controls.Add(this.button10);
            this.tabObject.Controls.Add(this.button9);
            this.tabObject.Controls.Add(this.button8);
            this.tabObject.Controls.Add(this.enButton);
            this.tabObject.Controls.Add(this.enH);
            this.tabObject.Controls.Add(this.enW);
            this.tabObject.Controls.Add(this.enY);
            this.tabObject.Controls.Add(this.enX);
            this.tabObject.Controls.Add(this.button2);
            this.tabObject.Controls.Add(this.enOriginalName);
            this.tabObject.Controls.Add(this.label7);
            this.tabObject.Controls.Add(this.label5);
            this.tabObject.Controls.Add(this.label6);
            this.tabObject.Controls.Add(this.label4);
            this.tabObject.Controls.Add(this.label3);
            this.tabObject.Controls.Add(this.enName);
            this.tabObject.Controls.Add(this.label2);
            this.tabObject.Location = new System.Drawing.Point(4, 22);
            this.tabObject.Name = "tabObject";
            this.tabObject.Padding = new System.Windows.Forms.Padding(3);
            this.tabObject.Size = new System.Drawing.Size(926, 239);
            this.tabObject.TabIndex = 1;
            this.tabObject.Text = "Object";
            this.tabObject.UseVisualStyleBackColor = true;
            // 
            // button10
            // 
            this.button10.Location = new System.Drawing.Point(348, 9);
            this.button10.Name = "button10";
            this.button10.Size = new System.Drawing.Size(37, 23);
            this.button10.TabIndex = 57;
            this.button10.Text = "0";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // button9
            // 
            this.button9.Location = new System.Drawing.Point(845, 55);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(75, 29);
            this.button9.TabIndex = 56;
            this.button9.Text = "Copy";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // button8
            // 
            this.button8.Location = new System.Drawing.Point(14, 61);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(62, 23);
            this.button8.TabIndex = 55;
            this.button8.Text = "BtnImage";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // enButton
            // 
            this.enButton.Location = new System.Drawing.Point(82, 64);
            this.enButton.Name = "enButton";
            this.enButton.Size = new System.Drawing.Size(312, 20);
            this.enButton.TabIndex = 54;
            // 
            // enH
            // 
            this.enH.Location = new System.Drawing.Point(288, 35);
            this.enH.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.enH.Name = "enH";
            this.enH.Size = new System.Drawing.Size(54, 20);
            this.enH.TabIndex = 44;
            // 
            // enW
            // 
            this.enW.Location = new System.Drawing.Point(288, 9);
            this.enW.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.enW.Name = "enW";
            this.enW.Size = new System.Drawing.Size(54, 20);
            this.enW.TabIndex = 43;
            // 
            // enY
            // 
            this.enY.Location = new System.Drawing.Point(212, 36);
            this.enY.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.enY.Minimum = new decimal(new int[] {
            4096,
            0,
            0,
            -2147483648});
            this.enY.Name = "enY";
            this.enY.Size = new System.Drawing.Size(54, 20);
            this.enY.TabIndex = 42;
            // 
            // enX
            // 
            this.enX.Location = new System.Drawing.Point(212, 10);
            this.enX.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.enX.Minimum = new decimal(new int[] {
            4096,
            0,
            0,
            -2147483648});
            this.enX.Name = "enX";
            this.enX.Size = new System.Drawing.Size(54, 20);
            this.enX.TabIndex = 41;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(845, 9);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 28;
            this.button2.Text = "Delete";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // enOriginalName
            // 
            this.enOriginalName.Location = new System.Drawing.Point(82, 9);
            this.enOriginalName.Name = "enOriginalName";
            this.enOriginalName.Size = new System.Drawing.Size(104, 20);
            this.enOriginalName.TabIndex = 27;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(11, 9);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(54, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "OrigName";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(268, 38);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(15, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "H";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(268, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(18, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "W";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(192, 38);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(14, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Y";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(192, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(14, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "X";
            // 
            // enName
            // 
            this.enName.Location = new System.Drawing.Point(82, 35);
            this.enName.Name = "enName";
            this.enName.Size = new System.Drawing.Size(104, 20);
            this.enName.TabIndex = 17;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Name";
            // 
            // tabObject1
            // 
            this.tabObject1.Controls.Add(this.label34);
            this.tabObject1.Controls.Add(this.oHeaderColorChange);
            this.tabObject1.Controls.Add(this.label33);
            this.tabObject1.Controls.Add(this.oVisible);
            this.tabObject1.Controls.Add(this.label31);
            this.tabObject1.Controls.Add(this.oForeColor);
            this.tabObject1.Controls.Add(this.label32);
            this.tabObject1.Controls.Add(this.oBackColor);
            this.tabObject1.Controls.Add(this.label30);
            this.tabObject1.Controls.Add(this.oForeColorChange);
            this.tabObject1.Controls.Add(this.label29);
            this.tabObject1.Controls.Add(this.oBackColorChange);
            this.tabObject1.Controls.Add(this.label28);
            this.tabObject1.Controls.Add(this.oStaticHeader);
            this.tabObject1.Controls.Add(this.button12);
            this.tabObject1.Controls.Add(this.button11);
            this.tabObject1.Controls.Add(this.label27);
            this.tabObject1.Controls.Add(this.oImageChange);
            this.tabObject1.Controls.Add(this.label26);
            this.tabObject1.Controls.Add(this.oImage);
            this.tabObject1.Controls.Add(this.label25);
            this.tabObject1.Controls.Add(this.oExpression);
            this.tabObject1.Controls.Add(this.label24);
            this.tabObject1.Controls.Add(this.oSetValue);
            this.tabObject1.Controls.Add(this.label23);
            this.tabObject1.Controls.Add(this.oHeader);
            this.tabObject1.Controls.Add(this.label22);
            this.tabObject1.Controls.Add(this.oCaptionTop);
            this.tabObject1.Controls.Add(this.label13);
            this.tabObject1.Controls.Add(this.oCaption);
            this.tabObject1.Controls.Add(this.label12);
            this.tabObject1.Controls.Add(this.oOnStart);
            this.tabObject1.Location = new System.Drawing.Point(4, 22);
            this.tabObject1.Name = "tabObject1";
            this.tabObject1.Padding = new System.Windows.Forms.Padding(3);
            this.tabObject1.Size = new System.Drawing.Size(926, 239);
            this.tabObject1.TabIndex = 3;
            this.tabObject1.Text = "Object Properties";
            this.tabObject1.UseVisualStyleBackColor = true;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(490, 139);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(103, 13);
            this.label34.TabIndex = 86;
            this.label34.Text = "HeaderColorChange";
            // 
            // oHeaderColorChange
            // 
            this.oHeaderColorChange.Location = new System.Drawing.Point(589, 135);
            this.oHeaderColorChange.Multiline = true;
            this.oHeaderColorChange.Name = "oHeaderColorChange";
            this.oHeaderColorChange.Size = new System.Drawing.Size(334, 20);
            this.oHeaderColorChange.TabIndex = 85;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(493, 114);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(37, 13);
            this.label33.TabIndex = 84;
            this.label33.Text = "Visible";
            // 
            // oVisible
            // 
            this.oVisible.Location = new System.Drawing.Point(592, 110);
            this.oVisible.Multiline = true;
            this.oVisible.Name = "oVisible";
            this.oVisible.Size = new System.Drawing.Size(334, 20);
            this.oVisible.TabIndex = 83;
            this.oVisible.DoubleClick += new System.EventHandler(this.oVisible_DoubleClick);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(490, 62);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(52, 13);
            this.label31.TabIndex = 82;
            this.label31.Text = "ForeColor";
            // 
            // oForeColor
            // 
            this.oForeColor.Location = new System.Drawing.Point(589, 58);
            this.oForeColor.Multiline = true;
            this.oForeColor.Name = "oForeColor";
            this.oForeColor.Size = new System.Drawing.Size(334, 20);
            this.oForeColor.TabIndex = 81;
            this.oForeColor.DoubleClick += new System.EventHandler(this.oForeColor_DoubleClick);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(490, 10);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(56, 13);
            this.label32.TabIndex = 80;
            this.label32.Text = "BackColor";
            // 
            // oBackColor
            // 
            this.oBackColor.Location = new System.Drawing.Point(589, 6);
            this.oBackColor.Multiline = true;
            this.oBackColor.Name = "oBackColor";
            this.oBackColor.Size = new System.Drawing.Size(334, 20);
            this.oBackColor.TabIndex = 79;
            this.oBackColor.DoubleClick += new System.EventHandler(this.oBackColor_DoubleClick);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(490, 88);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(89, 13);
            this.label30.TabIndex = 78;
            this.label30.Text = "ForeColorChange";
            // 
            // oForeColorChange
            // 
            this.oForeColorChange.Location = new System.Drawing.Point(589, 84);
            this.oForeColorChange.Multiline = true;
            this.oForeColorChange.Name = "oForeColorChange";
            this.oForeColorChange.Size = new System.Drawing.Size(334, 20);
            this.oForeColorChange.TabIndex = 77;
            this.oForeColorChange.DoubleClick += new System.EventHandler(this.oForeColorChange_DoubleClick);
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(490, 36);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(93, 13);
            this.label29.TabIndex = 76;
            this.label29.Text = "BackColorChange";
            // 
            // oBackColorChange
            // 
            this.oBackColorChange.Location = new System.Drawing.Point(589, 32);
            this.oBackColorChange.Multiline = true;
            this.oBackColorChange.Name = "oBackColorChange";
            this.oBackColorChange.Size = new System.Drawing.Size(334, 20);
            this.oBackColorChange.TabIndex = 75;
            this.oBackColorChange.DoubleClick += new System.EventHandler(this.oBackColorChange_DoubleClick);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(6, 87);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(69, 13);
            this.label28.TabIndex = 74;
            this.label28.Text = "StaticHeader";
            this.label28.Click += new System.EventHandler(this.label28_Click);
            // 
            // oStaticHeader
            // 
            this.oStaticHeader.Location = new System.Drawing.Point(85, 84);
            this.oStaticHeader.Multiline = true;
            this.oStaticHeader.Name = "oStaticHeader";
            this.oStaticHeader.Size = new System.Drawing.Size(334, 20);
            this.oStaticHeader.TabIndex = 73;
            this.oStaticHeader.DoubleClick += new System.EventHandler(this.textBox1_DoubleClick);
            this.oStaticHeader.TextChanged += new System.EventHandler(this.oStaticHeader_TextChanged);
            // 
            // button12
            // 
            this.button12.Location = new System.Drawing.Point(425, 187);
            this.button12.Name = "button12";
            this.button12.Size = new System.Drawing.Size(54, 19);
            this.button12.TabIndex = 72;
            this.button12.Text = "Select";
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new System.EventHandler(this.button12_Click);
            // 
            // button11
            // 
            this.button11.Location = new System.Drawing.Point(425, 161);
            this.button11.Name = "button11";
            this.button11.Size = new System.Drawing.Size(54, 19);
            this.button11.TabIndex = 71;
            this.button11.Text = "Select";
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button11_Click);
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(6, 194);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(73, 13);
            this.label27.TabIndex = 70;
            this.label27.Text = "ImageChange";
            // 
            // oImageChange
            // 
            this.oImageChange.Location = new System.Drawing.Point(85, 187);
            this.oImageChange.Multiline = true;
            this.oImageChange.Name = "oImageChange";
            this.oImageChange.Size = new System.Drawing.Size(334, 20);
            this.oImageChange.TabIndex = 69;
            this.oImageChange.DoubleClick += new System.EventHandler(this.oImageChange_DoubleClick);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(7, 164);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(36, 13);
            this.label26.TabIndex = 68;
            this.label26.Text = "Image";
            // 
            // oImage
            // 
            this.oImage.Location = new System.Drawing.Point(85, 161);
            this.oImage.Multiline = true;
            this.oImage.Name = "oImage";
            this.oImage.Size = new System.Drawing.Size(334, 20);
            this.oImage.TabIndex = 67;
            this.oImage.DoubleClick += new System.EventHandler(this.oImage_DoubleClick);
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(6, 138);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(58, 13);
            this.label25.TabIndex = 66;
            this.label25.Text = "Expression";
            // 
            // oExpression
            // 
            this.oExpression.Location = new System.Drawing.Point(85, 135);
            this.oExpression.Multiline = true;
            this.oExpression.Name = "oExpression";
            this.oExpression.Size = new System.Drawing.Size(334, 20);
            this.oExpression.TabIndex = 65;
            this.oExpression.DoubleClick += new System.EventHandler(this.oExpression_DoubleClick);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(7, 216);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(50, 13);
            this.label24.TabIndex = 64;
            this.label24.Text = "SetValue";
            // 
            // oSetValue
            // 
            this.oSetValue.Location = new System.Drawing.Point(85, 213);
            this.oSetValue.Multiline = true;
            this.oSetValue.Name = "oSetValue";
            this.oSetValue.Size = new System.Drawing.Size(334, 20);
            this.oSetValue.TabIndex = 63;
            this.oSetValue.DoubleClick += new System.EventHandler(this.oSetValue_DoubleClick);
            this.oSetValue.TextChanged += new System.EventHandler(this.oSetValue_TextChanged);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(7, 113);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(42, 13);
            this.label23.TabIndex = 62;
            this.label23.Text = "Header";
            // 
            // oHeader
            // 
            this.oHeader.Location = new System.Drawing.Point(85, 110);
            this.oHeader.Multiline = true;
            this.oHeader.Name = "oHeader";
            this.oHeader.Size = new System.Drawing.Size(334, 20);
            this.oHeader.TabIndex = 61;
            this.oHeader.DoubleClick += new System.EventHandler(this.oHeader_DoubleClick);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(7, 61);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(62, 13);
            this.label22.TabIndex = 60;
            this.label22.Text = "CaptionTop";
            this.label22.Click += new System.EventHandler(this.label22_Click);
            // 
            // oCaptionTop
            // 
            this.oCaptionTop.Location = new System.Drawing.Point(85, 58);
            this.oCaptionTop.Multiline = true;
            this.oCaptionTop.Name = "oCaptionTop";
            this.oCaptionTop.Size = new System.Drawing.Size(334, 20);
            this.oCaptionTop.TabIndex = 59;
            this.oCaptionTop.DoubleClick += new System.EventHandler(this.oCaptionTop_DoubleClick);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(7, 35);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(43, 13);
            this.label13.TabIndex = 58;
            this.label13.Text = "Caption";
            // 
            // oCaption
            // 
            this.oCaption.Location = new System.Drawing.Point(85, 32);
            this.oCaption.Multiline = true;
            this.oCaption.Name = "oCaption";
            this.oCaption.Size = new System.Drawing.Size(334, 20);
            this.oCaption.TabIndex = 57;
            this.oCaption.DoubleClick += new System.EventHandler(this.oCaption_DoubleClick);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(43, 13);
            this.label12.TabIndex = 56;
            this.label12.Text = "OnStart";
            // 
            // oOnStart
            // 
            this.oOnStart.Location = new System.Drawing.Point(85, 6);
            this.oOnStart.Multiline = true;
            this.oOnStart.Name = "oOnStart";
            this.oOnStart.Size = new System.Drawing.Size(334, 20);
            this.oOnStart.TabIndex = 55;
            this.oOnStart.DoubleClick += new System.EventHandler(this.oOnStart_DoubleClick);
            // 
            // sCaptionFont
            // 
            this.sCaptionFont.ShowColor = true;
            // 
            // sTextFont
            // 
            this.sTextFont.ShowColor = true;
            // 
            // sImageFile
            // 
            this.sImageFile.DefaultExt = "PNG";
            this.sImageFile.FileName = "image";
            this.sImageFile.Filter = "All files|*.*|PNG files|*.PNG";
            this.sImageFile.InitialDirectory = ".";
            this.sImageFile.RestoreDirectory = true;
            this.sImageFile.Title = "Select a image file";
            // 
            // button13
            // 
            this.button13.Location = new System.Drawing.Point(943, 22);
            this.button13.Name = "button13";
            this.button13.Size = new System.Drawing.Size(71, 26);
            this.button13.TabIndex = 21;
            this.button13.Text = "Save";
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new System.EventHandler(this.button13_Click);
            // 
            // button14
            // 
            this.button14.Location = new System.Drawing.Point(944, 231);
            this.button14.Name = "button14";
            this.button14.Size = new System.Drawing.Size(70, 30);
            this.button14.TabIndex = 22;
            this.button14.Text = "Pos";
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            // 
            // VIS_EDITOR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 268);
            this.Controls.Add(this.button14);
            this.Controls.Add(this.button13);
            this.Controls.Add(this.VIS);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VIS_EDITOR";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "VIS_EDITOR";
            this.Load += new System.EventHandler(this.VIS_EDITOR_Load);
            this.LocationChanged += new System.EventHandler(this.VIS_EDITOR_LocationChanged);
            this.VIS.ResumeLayout(false);
            this.tabScene.ResumeLayout(false);
            this.tabScene.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sGapY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sGapX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sBorderY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sBorderX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sFrame)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sMaxY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sMaxX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sPageTimeout)).EndInit();
            this.tabSceneAttributes.ResumeLayout(false);
            this.tabSceneAttributes.PerformLayout();
            this.tabObject.ResumeLayout(false);
            this.tabObject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.enH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enX)).EndInit();
            this.tabObject1.ResumeLayout(false);
            this.tabObject1.PerformLayout();
            this.ResumeLayout(false);

        }
        
        #endregion

        /// <summary>
        /// Container for designer-created components, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Tab control whose selected page decides which group of fields UpdateScene copies back;
        /// fields on the other pages are not read by that call.
        /// </summary>
        private System.Windows.Forms.TabControl VIS;
        private System.Windows.Forms.TabPage tabScene;
        private System.Windows.Forms.TextBox sTemplate;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox sScene;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabObject;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox enOriginalName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox enName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox sCaption;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox sLinkHome;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox sLinkBack;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox sImage;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox sBtnImage;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown sPageTimeout;
        private System.Windows.Forms.NumericUpDown sMaxY;
        private System.Windows.Forms.NumericUpDown sMaxX;
        private System.Windows.Forms.NumericUpDown enH;
        private System.Windows.Forms.NumericUpDown enW;
        /// <summary>
        /// enX and enY accept -4096 to 4096, while enW, enH, sMaxX and sMaxY accept 0 to 4096;
        /// assigning a value outside these limits through Value raises ArgumentOutOfRangeException.
        /// </summary>
        private System.Windows.Forms.NumericUpDown enY;
        private System.Windows.Forms.NumericUpDown enX;
        private System.Windows.Forms.NumericUpDown sGapY;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown sGapX;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.NumericUpDown sBorderY;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.NumericUpDown sBorderX;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.NumericUpDown sFrame;
        private System.Windows.Forms.Label label17;
        /// <summary>
        /// Both color dialogs are preset from the scene in the Load handler so each opens on the
        /// current color; a chosen color is kept in the matching preview panel, which UpdateScene
        /// reads.
        /// </summary>
        private System.Windows.Forms.ColorDialog sForeColor;
        private System.Windows.Forms.ColorDialog sBackColor;
        private System.Windows.Forms.FontDialog sCaptionFont;
        private System.Windows.Forms.TabPage tabSceneAttributes;
        private System.Windows.Forms.Label sCaptionFontName;
        private System.Windows.Forms.Panel spTextColor;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Panel spCaptionColor;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Panel spBackColor;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Panel spForeColor;
        private System.Windows.Forms.Button scForeColor;
        private System.Windows.Forms.Label sTextFontName;
        private System.Windows.Forms.FontDialog sTextFont;
        private System.Windows.Forms.Button button6;
        /// <summary>
        /// One open-file dialog shared by every image picker on the Scene, Object and Object
        /// Properties tabs, so it keeps the last chosen file name between them.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog sImageFile;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.TextBox enButton;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.TabPage tabObject1;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox oCaption;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox oOnStart;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox oCaptionTop;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox oExpression;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox oSetValue;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox oHeader;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox oImageChange;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox oImage;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button button12;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox oStaticHeader;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.TextBox oForeColorChange;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox oBackColorChange;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox oForeColor;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TextBox oBackColor;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TextBox oVisible;
        private System.Windows.Forms.Button button13;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox oHeaderColorChange;
        private System.Windows.Forms.Button button14;

        /// <summary>
        /// Looks up the scene by exact, case-sensitive name before building the controls; the
        /// search touches no control, so it can run ahead of InitializeComponent. When names
        /// repeat, the first match wins.
        /// </summary>
        public VIS_EDITOR(
            Global AGlobal,
            string AScene)
        {
            MyGlobal = AGlobal;
            // Find the scene
            MyScene = null;
            for (int i = 0; i < MyGlobal.MyScenes.Count; i++)
            {
                // Each item of MyScenes is cast to NewSceneStruct; an item of another type would
                // throw InvalidCastException here.
                NewSceneStruct sc = (NewSceneStruct)MyGlobal.MyScenes[i];
                if (sc.Name == AScene)
                {
                    MyScene = sc;
                    MySceneIndex = i;
                    break;
                }
            }

            InitializeComponent();
        }

        /// <summary>
        /// Copies the values shown on the selected tab back into the model: the object tabs go into
        /// the selected entry, the Scene and Scene Attributes tabs into MyScene. Values on
        /// unselected tabs are not read, and because UpdateObject refreshes the object fields at
        /// the end, unapplied edits on an object tab are replaced by the stored values when another
        /// tab is selected.
        /// </summary>
        private void UpdateScene()
        {
            // Update the button object
            if (MyScene != null)
            {
                // Entry changes need a selected button; the scene tabs below are handled whether
                // or not one is selected.
                if (MyButton != null)
                {
                    // The entry is read from the scene's list by the button's stored EntryIndex
                    // rather than taken from MyButton.entry, so both branches below start from the
                    // entry held in the scene.
                    NewEntryStruct entry = (NewEntryStruct)MyScene.Entries[MyButton.entry.EntryIndex];
                    if (VIS.SelectedTab == tabObject)
                    {
                        // Receives the name CheckName derives from the original name and template;
                        // stays empty when CheckName does not succeed.
                        string newname = "";
                        entry.l = (int)enX.Value;
                        entry.t = (int)enY.Value;
                        entry.w = (int)enW.Value;
                        entry.h = (int)enH.Value;
                        entry.Name = enName.Text;

                        // Set objects original name
                        Templates t = new Templates(MyGlobal);
                        entry.OriginalName = enOriginalName.Text;
                        // When CheckName succeeds the name it returns for the original name and
                        // the scene template is used; otherwise the name typed into enName is kept.
                        if (t.CheckName(entry.OriginalName, ref newname, MyScene.Template))
                        {
                            entry.Name = newname;
                        }

                        // Update button image
                        entry.ButtonImage = enButton.Text;

                        // Update MyButton
                        MyButton.entry = entry;

                        // Store object in scene as well
                        MyScene.Entries[MyButton.entry.EntryIndex] = entry;
                    }
                    // Both ifs test the same selected tab, so at most one of the two entry updates
                    // runs per call.
                    if (VIS.SelectedTab == tabObject1)
                    {
                        entry.OnStart = oOnStart.Text;
                        entry.Caption = oCaption.Text;
                        entry.CaptionTop = oCaptionTop.Text;
                        entry.StaticHeader = oStaticHeader.Text;
                        entry.Header = oHeader.Text;
                        entry.SetValue = oSetValue.Text;
                        entry.Expression = oExpression.Text;
                        entry.Image = oImage.Text;
                        entry.ImageChange = oImageChange.Text;
                        entry.SetValue = oSetValue.Text;
                        // The color text is upper-cased and looked up with Color.FromName, so a
                        // known color name such as red matches whatever its case; the result is
                        // shown again through Color.Name in UpdateObject.
                        entry.BackColor = Color.FromName(oBackColor.Text.ToUpper());
                        entry.BackColorChange = oBackColorChange.Text;
                        entry.HeaderColorChange = oHeaderColorChange.Text;
                        entry.ForeColor = Color.FromName(oForeColor.Text.ToUpper());
                        entry.ForeColorChange = oForeColorChange.Text;
                        entry.Visible = oVisible.Text;

                        // Update MyButton
                        MyButton.entry = entry;

                        // Store object in scene as well
                        MyScene.Entries[MyButton.entry.EntryIndex] = entry;

                    }
                }

                // Get Scene Properties
                if (VIS.SelectedTab == tabScene)
                {
                    // The name in sScene is not copied into MyScene; the Update, Delete, Copy and
                    // Pos handlers only use it as the scene to open next.
                    MyScene.Template = sTemplate.Text;
                    MyScene.CaptionText = sCaption.Text;
                    MyScene.LinkBack = sLinkBack.Text;
                    MyScene.LinkHome = sLinkHome.Text;
                    MyScene.BackgroundImage = sImage.Text;
                    MyScene.ButtonImage = sBtnImage.Text;

                    // Update also all entry buttons in the scene
                    foreach (NewEntryStruct entry in MyScene.Entries)
                    {
                        // The scene-wide button image overwrites every entry's own image,
                        // including ones set on the Object tab. Assigning a field through the
                        // foreach variable compiles only because NewEntryStruct is a class, so the
                        // stored entries themselves change.
                        entry.ButtonImage = sBtnImage.Text;
                    }

                    // NumericUpDown values are decimals; the int casts drop any fraction, and
                    // these controls keep the default of no decimal places.
                    MyScene.MaxSizeX = (int)sMaxX.Value;
                    MyScene.MaxSizeY = (int)sMaxY.Value;
                    MyScene.PageTimeout = (int)sPageTimeout.Value;
                    MyScene.Frame = (int)sFrame.Value;
                    MyScene.BorderX = (int)sBorderX.Value;
                    MyScene.BorderY = (int)sBorderY.Value;
                    MyScene.GapX = (int)sGapX.Value;
                    MyScene.GapY = (int)sGapY.Value;
                }

                // Get Scene Attributes
                if (VIS.SelectedTab == tabSceneAttributes)
                {
                    // Colors come from the preview panels, which the color and font buttons and
                    // the Load handler set, not from the dialogs directly.
                    MyScene.ForeColor = spForeColor.BackColor;
                    MyScene.BackColor = spBackColor.BackColor;
                    MyScene.CaptionFontColor = spCaptionColor.BackColor;
                    // Font values come from the font dialogs' Font, which the Load handler presets
                    // from the scene, so applying this tab without opening a dialog keeps the
                    // scene's current fonts.
                    MyScene.CaptionFontName = sCaptionFont.Font.Name;
                    MyScene.CaptionFontSize = sCaptionFont.Font.Size;
                    MyScene.CaptionFontStyle = sCaptionFont.Font.Style;
                    MyScene.TextFontColor = spTextColor.BackColor;
                    MyScene.TextFontName = sTextFont.Font.Name;
                    MyScene.TextFontSize = sTextFont.Font.Size;
                    MyScene.TextFontStyle = sTextFont.Font.Style;
                }

                // Update the scene in Global.MyScenes as well
                MyGlobal.MyScenes[MySceneIndex] = MyScene;
                // Refills the object fields from MyButton.entry so the form shows what was stored;
                // UpdateObject ignores a null MyButton.
                UpdateObject(MyButton);
            }
        }

        /// <summary>
        /// Applies the current tab's values to the model without reopening the scene.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            UpdateScene();
        }

        public void SetStatus(string AText)
        {
            // The title becomes the fixed prefix followed directly by AText, with no separator
            // added.
            this.Text = "ALMERIA'S VIS EDITOR:" + AText;

        }

        /// <summary>
        /// Loads an entry into the Object and Object Properties fields and makes that button the
        /// one UpdateScene, Delete, Copy and Pos act on. The exact-type test accepts only
        /// ImageButton itself; null or any other control, derived types included, leaves MyButton
        /// and the fields unchanged.
        /// </summary>
        public void UpdateObject(Control AButton)
        {
            // Set Form properties from Entry
            // Get object properties
            if (AButton != null)
            {
                if (AButton.GetType() == typeof(ImageButton))
                {
                    // Type is ImageButton
                    // Set MyButton to our ImageButton (AButton)
                    MyButton = (ImageButton)AButton;
                    NewEntryStruct entry = MyButton.entry;

                    // Set Dimensions
                    enX.Value = entry.l;
                    // The entry's coordinates must fit the numeric box ranges; a value outside
                    // them throws here, before the name and property fields are filled.
                    enY.Value = entry.t;
                    enW.Value = entry.w;
                    enH.Value = entry.h;

                    // Set Name
                    enName.Text = entry.Name;
                    enOriginalName.Text = entry.OriginalName;
                    enButton.Text = entry.ButtonImage;

                    // Set object properties
                    oOnStart.Text = entry.OnStart;
                    oCaption.Text = entry.Caption;
                    oCaptionTop.Text = entry.CaptionTop;
                    oStaticHeader.Text = entry.StaticHeader;
                    oHeader.Text = entry.Header;
                    oSetValue.Text = entry.SetValue;
                    oExpression.Text = entry.Expression;
                    oImageChange.Text = entry.ImageChange;
                    oImage.Text = entry.Image;
                    // Colors appear as their Color.Name text, which UpdateScene turns back into a
                    // Color by name lookup.
                    oBackColor.Text = entry.BackColor.Name;
                    oBackColorChange.Text = entry.BackColorChange;
                    oHeaderColorChange.Text = entry.HeaderColorChange;
                    oForeColor.Text = entry.ForeColor.Name;
                    oForeColorChange.Text = entry.ForeColorChange;
                    oVisible.Text = entry.Visible;

                    // Switches to the Object tab only when neither object tab is showing, so a
                    // user already on Object Properties stays there.
                    if (VIS.SelectedTab != tabObject && VIS.SelectedTab != tabObject1)
                    {
                        VIS.SelectedTab = tabObject;
                    }
                }
            }
        }

        /// <summary>
        /// Fills only the four position boxes; the entry changes only when UpdateScene runs with
        /// the Object tab selected. The same range limits as in UpdateObject apply.
        /// </summary>
        public void SetNewPosition(int l, int t, int w, int h)
        {
            enX.Value = l;
            enY.Value = t;
            enW.Value = w;
            enH.Value = h;
        }

        private void label1_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Applies the current tab, then asks the running scene to close and open the scene named
        /// in the Scene box, which shows the change. Typing another name there switches to that
        /// scene instead of renaming this one.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            UpdateScene();
            MainFrm.ActualScene.NextLink = sScene.Text;
            MainFrm.ActualScene.DoClose = true;


        }

        private void button4_Click(object sender, System.EventArgs e)
        {
            if (sCaptionFont.ShowDialog() == DialogResult.OK)
            {
                // The label joins size, name and style with colons, for example 12:Arial:Bold.
                sCaptionFontName.Text = sCaptionFont.Font.Size.ToString() + ":" + sCaptionFont.Font.Name.ToString() + ":" + sCaptionFont.Font.Style.ToString();
                // The label uses the chosen face and style at a fixed 10 points, so its own size
                // stays the same whatever size was chosen.
                sCaptionFontName.Font = new Font(sCaptionFont.Font.Name, 10, sCaptionFont.Font.Style);
                // The dialog shows a color choice because ShowColor is set in the designer; that
                // color goes to the panel UpdateScene reads as the caption font color.
                spCaptionColor.BackColor = sCaptionFont.Color;
            }
        }

        private void button5_Click(object sender, System.EventArgs e)
        {
            if (sTextFont.ShowDialog() == DialogResult.OK)
            {
                sTextFontName.Text = sTextFont.Font.Size.ToString() + ":" + sTextFont.Font.Name.ToString() + ":" + sTextFont.Font.Style.ToString();
                sTextFontName.Font = new Font(sTextFont.Font.Name, 10, sTextFont.Font.Style);
                spTextColor.BackColor = sTextFont.Color;
            }
        }

        /// <summary>
        /// Only OK changes the panel; Cancel keeps the previous color.
        /// </summary>
        private void button3_Click(object sender, System.EventArgs e)
        {
            if (sBackColor.ShowDialog() == DialogResult.OK)
            {
                spBackColor.BackColor = sBackColor.Color;
            }
        }

        private void scForeColor_Click(object sender, System.EventArgs e)
        {
            if (sForeColor.ShowDialog() == DialogResult.OK)
            {
                spForeColor.BackColor = sForeColor.Color;
            }
        }

        /// <summary>
        /// Fills the Scene and Scene Attributes tabs from MyScene once, when the form loads; later
        /// changes to the scene do not refresh these fields.
        /// </summary>
        private void VIS_EDITOR_Load(object sender, System.EventArgs e)
        {
            // Set Scene Properties
            sScene.Text = MyScene.Name;
            sTemplate.Text = MyScene.Template;
            sCaption.Text = MyScene.CaptionText;
            sLinkBack.Text = MyScene.LinkBack;
            sLinkHome.Text = MyScene.LinkHome;
            sImage.Text = MyScene.BackgroundImage;
            sBtnImage.Text = MyScene.ButtonImage;
            sMaxX.Text = MyScene.MaxSizeX.ToString();
            sMaxY.Text = MyScene.MaxSizeY.ToString();
            sPageTimeout.Value = MyScene.PageTimeout;
            sFrame.Value = MyScene.Frame;
            sBorderX.Value = MyScene.BorderX;
            sBorderY.Value = MyScene.BorderY;
            sGapX.Value = MyScene.GapX;
            sGapY.Value = MyScene.GapY;
            // Set Scene Attributes
            spForeColor.BackColor = MyScene.ForeColor;
            // Presetting the dialog colors makes each color dialog open on the scene's current
            // color.
            sForeColor.Color = MyScene.ForeColor;
            spBackColor.BackColor = MyScene.BackColor;
            sBackColor.Color = MyScene.BackColor;
            spCaptionColor.BackColor = MyScene.CaptionFontColor;
            spTextColor.BackColor = MyScene.TextFontColor;

            sCaptionFontName.Text = MyScene.CaptionFontSize.ToString() + ":" + MyScene.CaptionFontName + ":" + MyScene.CaptionFontStyle.ToString();
            sCaptionFontName.Font = new Font(MyScene.CaptionFontName, 10, MyScene.CaptionFontStyle);
            // Setting the dialog Font matters beyond display: UpdateScene reads sCaptionFont.Font,
            // so without it the stored caption font would be the dialog's own default.
            sCaptionFont.Font = new Font(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle);

            sTextFontName.Text = MyScene.TextFontSize.ToString() + ":" + MyScene.TextFontName + ":" + MyScene.TextFontStyle.ToString();
            sTextFontName.Font = new Font(MyScene.TextFontName, 10, MyScene.TextFontStyle);
            sTextFont.Font = new Font(MyScene.TextFontName, MyScene.TextFontSize, MyScene.TextFontStyle);
        }

        private void button6_Click(object sender, System.EventArgs e)
        {
            if (sImageFile.ShowDialog() == DialogResult.OK)
            {
                // Only the file name is kept and the folder is dropped; for example images\btn.png
                // becomes btn.png.
                sBtnImage.Text = Path.GetFileName(sImageFile.FileName);
            }
        }

        private void button7_Click(object sender, System.EventArgs e)
        {
            if (sImageFile.ShowDialog() == DialogResult.OK)
            {
                // Same as the BtnImage picker above, but fills the background image field.
                sImage.Text = Path.GetFileName(sImageFile.FileName);
            }
        }

        private void button8_Click(object sender, System.EventArgs e)
        {
            if (sImageFile.ShowDialog() == DialogResult.OK)
            {
                // Same file-name-only rule, for the selected entry's own button image; it reaches
                // the entry when Update applies the Object tab.
                enButton.Text = Path.GetFileName(sImageFile.FileName);
            }
        }

        /// <summary>
        /// Does nothing until a button is selected. UpdateScene runs first so edits on the current
        /// tab reach the scene, then the entry at the button's stored EntryIndex is removed and the
        /// scene is stored back.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            if (MyButton == null)
            {
                return;
            }
            UpdateScene();
            // RemoveAt uses the index held in the entry, so it relies on EntryIndex matching the
            // entry's position in Entries.
            MyScene.Entries.RemoveAt(MyButton.entry.EntryIndex);
            MyGlobal.MyScenes[MySceneIndex] = MyScene;

            // Reopening the scene named in the Scene box redraws it without the removed button.
            MainFrm.ActualScene.NextLink = sScene.Text;
            MainFrm.ActualScene.DoClose = true;
        }

        /// <summary>
        /// Adds a copy of the selected button's entry to the end of the scene's entries and reopens
        /// the scene. The copy is placed at 100,100 and takes its size from the button control's
        /// current Width and Height, not from the entry's w and h. UpdateScene is not called, so
        /// edits not yet applied with Update are not part of the copy.
        /// </summary>
        private void button9_Click(object sender, System.EventArgs e)
        {
            if (MyButton == null)
            {
                return;
            }
            NewEntryStruct newEntry = new NewEntryStruct();
            newEntry = MyButton.entry.ShallowCopy();
            newEntry.l = 100;
            newEntry.t = 100;
            newEntry.w = MyButton.Width;
            newEntry.h = MyButton.Height;
            // Copy of entry => Add it as new entry
            MyScene.Entries.Add(newEntry);
            // Storing the scene back into MyScenes at MySceneIndex keeps the global list holding
            // this scene object.
            MyGlobal.MyScenes[MySceneIndex] = MyScene;

            MainFrm.ActualScene.NextLink = sScene.Text;
            MainFrm.ActualScene.DoClose = true;
        }

        /// <summary>
        /// Zeroes the four position boxes only; the entry changes when Update applies the Object
        /// tab.
        /// </summary>
        private void button10_Click(object sender, System.EventArgs e)
        {
            enX.Value = 0;
            enY.Value = 0;
            enW.Value = 0;
            enH.Value = 0;
        }

        private void label22_Click(object sender, System.EventArgs e)
        {

        }

        private void button11_Click(object sender, System.EventArgs e)
        {
            if (sImageFile.ShowDialog() == DialogResult.OK)
            {
                // Replaces the Image field with the chosen file name wrapped in double quotes, so
                // pump.png is entered as "pump.png" including its quotes.
                oImage.Text = "\"" + Path.GetFileName(sImageFile.FileName) + "\"";
            }
        }

        private void button12_Click(object sender, System.EventArgs e)
        {
            if (sImageFile.ShowDialog() == DialogResult.OK)
            {
                // Appends instead of replacing: with "a.png" already present, choosing b.png gives
                // "a.png""b.png", and any separator must be typed by hand.
                oImageChange.Text += "\"" + Path.GetFileName(sImageFile.FileName) + "\"";
            }
        }

        /// <summary>
        /// Opens ExprEditor with the field's label and current text; only OK copies the edited text
        /// back, so Cancel leaves the field unchanged. The other double-click handlers below repeat
        /// this for their own fields.
        /// </summary>
        private void oCaption_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "Caption";
            ed.ExprEdit.Text = oCaption.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oCaption.Text = ed.ExprEdit.Text;
            }
        }

        private void oSetValue_TextChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// SetValue is edited the same way; UpdateScene stores its text unchanged in the entry.
        /// </summary>
        private void oSetValue_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "SetValue";
            ed.ExprEdit.Text = oSetValue.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oSetValue.Text = ed.ExprEdit.Text;
            }
        }

        private void oOnStart_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "OnStart";
            ed.ExprEdit.Text = oOnStart.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oOnStart.Text = ed.ExprEdit.Text;
            }
        }

        private void oCaptionTop_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "CaptionTop";
            ed.ExprEdit.Text = oCaptionTop.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oCaptionTop.Text = ed.ExprEdit.Text;
            }
        }

        private void oHeader_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "Header";
            ed.ExprEdit.Text = oHeader.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oHeader.Text = ed.ExprEdit.Text;
            }
        }

        private void oExpression_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "Expression";
            ed.ExprEdit.Text = oExpression.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oExpression.Text = ed.ExprEdit.Text;
            }
        }

        private void oImage_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "Image";
            ed.ExprEdit.Text = oImage.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oImage.Text = ed.ExprEdit.Text;
            }
        }

        private void oImageChange_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "ImageChange";
            ed.ExprEdit.Text = oImageChange.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oImageChange.Text = ed.ExprEdit.Text;
            }
        }

        /// <summary>
        /// Handles double-clicks on the StaticHeader box, using the same editor steps.
        /// </summary>
        private void textBox1_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "StaticHeader";
            ed.ExprEdit.Text = oStaticHeader.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oStaticHeader.Text = ed.ExprEdit.Text;
            }
        }

        private void label28_Click(object sender, System.EventArgs e)
        {

        }

        private void oStaticHeader_TextChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The edited text becomes a Color by name lookup in UpdateScene, unlike the
        /// BackColorChange and ForeColorChange fields, which are stored as plain text.
        /// </summary>
        private void oBackColor_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "BackColor";
            ed.ExprEdit.Text = oBackColor.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oBackColor.Text = ed.ExprEdit.Text;
            }
        }

        private void oBackColorChange_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "BackColorChange";
            ed.ExprEdit.Text = oBackColorChange.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oBackColorChange.Text = ed.ExprEdit.Text;
            }
        }

        private void oForeColorChange_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "ForeColorChange";
            ed.ExprEdit.Text = oForeColorChange.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oForeColorChange.Text = ed.ExprEdit.Text;
            }


        }

        /// <summary>
        /// Same as BackColor: the text is later looked up as a color name by UpdateScene.
        /// </summary>
        private void oForeColor_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "ForeColor";
            ed.ExprEdit.Text = oForeColor.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oForeColor.Text = ed.ExprEdit.Text;
            }
        }

        private void oVisible_DoubleClick(object sender, System.EventArgs e)
        {
            ExprEditor ed = new ExprEditor();
            ed.ExprName.Text = "Visible";
            ed.ExprEdit.Text = oVisible.Text;
            if (ed.ShowDialog() == DialogResult.OK)
            {
                oVisible.Text = ed.ExprEdit.Text;
            }
        }

        /// <summary>
        /// After Yes is chosen in the confirmation question, writes all scenes through
        /// MyGlobal.SaveScenes and then calls LoadConfig; No does nothing. Only changes already
        /// applied with Update are in the scenes that get saved.
        /// </summary>
        private void button13_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show("Wollen Sie wirklich alle Änderungen in die Datei ALMERIA_SCENES.VIS SPEICHERN?", "Änderungen speichern", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                MyGlobal.SaveScenes();
                MyGlobal.LoadConfig();
            }
        }

        /// <summary>
        /// Writes the selected button's position into the scene file, calls LoadConfig and reopens
        /// the scene. The old position passed is the one stored in MyButton.entry and the new one
        /// is read from the four boxes, so the boxes need not be applied with Update first.
        /// </summary>
        private void button14_Click(object sender, System.EventArgs e)
        {
            // The title is swapped for a status text during the file update and put back at the
            // end of the handler.
            string OldTitle = this.Text;
            this.Text = "Reloading ALMERIA_SCENES.VIS";
            // Writes the four position values as "X,Y,W,H", for example 10,20,100,40, in place of
            // the entry's stored position in the scene found by name.
            MyGlobal.UpdatePositionInFile(sScene.Text, MyButton.entry.l + "," + MyButton.entry.t + "," + MyButton.entry.w + "," + MyButton.entry.h, enX.Value + "," + enY.Value + "," + enW.Value + "," + enH.Value);
            MyGlobal.LoadConfig();
            MainFrm.ActualScene.NextLink = sScene.Text;
            MainFrm.ActualScene.DoClose = true;
            this.Text = OldTitle;
        }

        /// <summary>
        /// Records each move of the form in MainFrm.EditorLocation; the designer sets manual start
        /// positioning for this form.
        /// </summary>
        private void VIS_EDITOR_LocationChanged(object sender, System.EventArgs e)
        {
            MainFrm.EditorLocation = Location;
        }

        private void button15_Click(object sender, System.EventArgs e)
        {

        }

        private void button16_Click(object sender, System.EventArgs e)
        {

        }

    }
}
