/*
 * Runs a firmware update of a Bluetooth LE device through a DFU control characteristic and a
 * packet characteristic, then reads the device's version to confirm the result. StartUpdate
 * switches on notifications and starts the init-packet select worker. Each worker writes one
 * request and arms a 10-second no-response timer. DfuctlCharacteristic_ValueChanged reads each
 * reply and starts the next worker: first the init packet objects, then the firmware objects, then
 * the version check that RdCharacteristic_ValueChanged answers. The workers, the reply handler and
 * the failure paths (MouseFail and the timer) share curpktno, curState, the object sizes and
 * totals, both running CRCs and one retry counter, and a failure restarts the transfer at the
 * init-packet select.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Windows.Storage.Streams;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using CustomerFirmwareUpdater;
using LocalizeT;

namespace BLECustomerFWUNew
{
    public partial class MouseUpdate : Form
    {
        /// <summary>
        /// Set to FWCMD.GET_FWVER just before each version request. RdCharacteristic_ValueChanged
        /// parses a reply only while this field holds that value.
        /// </summary>
        FWCMD curcmd;
        /// <summary>
        /// Mouse-down position in the coordinates of the control that was pressed. It is the anchor
        /// that MouseUpdate_MouseMove measures drag offsets from.
        /// </summary>
        Point lastPoint;
        /// <summary>
        /// Used only for operating-system checks. IsWin10orGreater decides whether firmware chunks
        /// are paced, and Common.iswin8point1 picks the page shown after a retry.
        /// </summary>
        DeviceInterface device;

        public MouseUpdate(DeviceInterface device)
        {
            this.device = device;
            InitializeComponent();
        }

        /// <summary>
        /// STATE_SEL_INITPKT while init packet objects are in flight. Any other value makes the
        /// control-point handler use the firmware length, maximum, total and CRC. The select
        /// workers and MouseFail set it.
        /// </summary>
        eState curState;
        /// <summary>
        /// Number of objects of each type, rounded up from length / maximum on the select reply.
        /// For example, 300 bytes with a maximum of 256 gives 2.
        /// </summary>
        int initpkttotal;
        int fwdatatotal;
        /// <summary>
        /// Objects of the current type already sent. It is reset to 0 on select and on restart. The
        /// send workers increment it after the last chunk and before the checksum request, so the
        /// checksum reply is checked against a count that includes the object just sent.
        /// </summary>
        int curpktno;
        bool delayornot;
        /// <summary>
        /// Last GATT result, written by every worker. Exceptions are turned into Unreachable, so a
        /// single comparison with Success covers both a refused write and a thrown one.
        /// </summary>
        GattCommunicationStatus status = GattCommunicationStatus.Success;
        /// <summary>
        /// Largest object size the device reports in each select reply. It splits the data into
        /// objects and sets the file position for each object, for example object 1 starting at
        /// byte 256 when the maximum is 256.
        /// </summary>
        uint initpktmax;
        uint fwdatamax;
        /// <summary>
        /// Values from the select reply. The checksum case also reuses offset for the offset that
        /// the device reports.
        /// </summary>
        uint offset;
        uint SelCRC32;
        /// <summary>
        /// One counter for both failure paths: MouseFail compares it with Common.MSUnReach and the
        /// no-response timer compares it with Common.MAX_RETRY. Only StartUpdate sets it back to 0,
        /// so failures from both paths add up within one update.
        /// </summary>
        int updaterfailretry = 0;

       #region private
       //Control  delegate
       delegate void CtrlTxtdelegate(MyButton ctrl, string txt,  Image img);
       /// <summary>
       /// Target of the marshalled call in EnableMyButton, so it runs on the thread that owns the
       /// button.
       /// </summary>
       private void EnableMyBTN(MyButton ctrl, bool enable, Image image)
       {
           ctrl.Enabled=enable;
           ctrl.BackgroundImage = image;
       }
       delegate void EnableCtrldelegate(MyButton ctrl, bool enable, Image img);
       
       private void EnableMyButton(MyButton ctrl, bool enable, Image img)
       {
           
           // When called from a worker thread, the call is marshalled to the UI thread. The image
           // is applied on either thread.
           if (ctrl.InvokeRequired)
           {

            
               // Invoke blocks the calling worker or GATT thread until the UI thread has applied
               // both the enabled state and the image.
               EnableCtrldelegate d = new EnableCtrldelegate(EnableMyBTN);
               ctrl.Invoke(d, new object[] { ctrl, enable ,img});
           }
           else
           {
               ctrl.Enabled = enable;
               ctrl.BackgroundImage = img;
           }

       }
        /// <summary>
        /// Only the text is applied. The image parameter exists so the method matches
        /// CtrlTxtdelegate.
        /// </summary>
        private void MyBTNTxt(MyButton ctrl, string txt,  Image img)
        {
            ctrl.Text = txt;

        }
       /// <summary>
       /// Same marshalling pattern as EnableMyButton, but only the button text changes. The image
       /// argument is never applied on either path.
       /// </summary>
       private void SetMyButtonTxt(MyButton ctrl, string txt,  Image img)
       {

           if (ctrl.InvokeRequired)
           {


               CtrlTxtdelegate d = new CtrlTxtdelegate(MyBTNTxt);
               ctrl.Invoke(d, new object[] { ctrl, txt,img });
           }
           else
           {
               ctrl.Text = txt;

           }

       }



       /// <summary>
       /// Running CRCs of every byte sent as init packet and as firmware. The send workers feed
       /// them chunk by chunk, and the checksum case compares them with the CRC the device reports.
       /// That CRC covers all bytes of the type received so far, so these are reset only when the
       /// whole transfer restarts, never between objects.
       /// </summary>
       Crc32 initpktcrc = new Crc32();
        Crc32 Fwdatacrc = new Crc32();


        /// <summary>
        /// Tab turns on the focus rectangle of both buttons, and nothing here turns it off again.
        /// The key is still passed to the base class, so Tab keeps moving focus.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
             
                buttonCancel.ShowFocusRect = true;
                buttonUpdate.ShowFocusRect = true;
              
               
            }
           

            return base.ProcessCmdKey(ref msg, keyData);
        }

  

        /// <summary>
        /// Fills the texts, colours and background for the connected dock PID before the form is
        /// shown. For dock PID 0F36 it also starts the update at once, without a click.
        /// </summary>
        private async void MouseUpdate_Load(object sender, EventArgs e)
        {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // In dummy mode the product name gets a "(DUMMY)" suffix and the blank background
            // replaces the designer image. A matching dock PID below can still replace that
            // background.
            if (Common.fordummy == false)
            {
                labelHeader.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper());
            }
            else
            {
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.blank;
                labelHeader.Text = string.Format(BLECustomerFWUNew.Resx.ResourceStr.Title.ToUpper(), Common.updateInfo.GetProductName().ToUpper() + "(DUMMY)");

            }
            this.Text = labelHeader.Text;


            labelHeader.ForeColor = Common.greendarktheme;


            // A negative stored comparison means the device version is lower than the target, so
            // the target version is highlighted in the theme green. Otherwise both labels stay
            // gray.
            if (Common.updateInfo.GetMouseSameVer() < 0)
            {
                labelCurFWver.ForeColor = Common.lightgray;
                labeltargetver.ForeColor = Common.greendarktheme;
            
            }
            else
            {
                labelCurFWver.ForeColor = Common.lightgray;
                labeltargetver.ForeColor = Common.lightgray;
            }
            // The target version is derived by Common.GetNewFWVer from the device's current
            // version, not read from the device.
            labeltargetver.Text = BLECustomerFWUNew.Resx.ResourceStr.newver + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer());


            // Only the label prefix depends on the dock PID. 0F2C and 0F36 share one prefix, 0249
            // has its own, and any other PID falls back to the mouse prefix.
            if (Common.updateInfo.GetDockPID() == "0249")
            {
                labelCurFWver.Text = BLECustomerFWUNew.Resx.ResourceStr.kbver + Common.updateInfo.GetCurMouseFWVer();
            }
            else if (Common.updateInfo.GetDockPID() == "0F2C")
            {
                labelCurFWver.Text = BLECustomerFWUNew.Resx.ResourceStr.devicever + Common.updateInfo.GetCurMouseFWVer();
            }
            else if (Common.updateInfo.GetDockPID() == "0F36")
            {
                labelCurFWver.Text = BLECustomerFWUNew.Resx.ResourceStr.devicever + Common.updateInfo.GetCurMouseFWVer();
            }
            else
            {
                labelCurFWver.Text = BLECustomerFWUNew.Resx.ResourceStr.mousever + Common.updateInfo.GetCurMouseFWVer();
            }


            labelUpdateInfor.ForeColor = Common.lightgray;
            labelUpdateprogress.Visible = false;
            labelUpdateprogress.ForeColor = Common.lightgray;

            buttonCancel.ForeColor = Common.btnfontcolor;
            buttonUpdate.ForeColor = Common.btnfontcolor;
            buttonCancel.Text = BLECustomerFWUNew.Resx.ResourceStr.skip;
            buttonUpdate.Text = BLECustomerFWUNew.Resx.ResourceStr.update;

            // A dock PID that matches none of these keeps the background already set: the designer
            // image, or the blank one in dummy mode.
            if (Common.updateInfo.GetDockPID() == "0249")
            {
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.protype;
            }
            else if (Common.updateInfo.GetDockPID() == "0083")
            {
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.shrinkbasiliskxhyperspeed;
            }
            else if (Common.updateInfo.GetDockPID() == "0062")
            {

                // For dock PID 0062 five controls move 10 px down. For example, the prompt moves
                // from y 399 to 409 and the progress bar from y 464 to 474.
                labelPromptMessage.Location=new Point(labelPromptMessage.Location.X, labelPromptMessage.Location.Y+10);
                labelUpdateInfor.Location = new Point(labelUpdateInfor.Location.X, labelUpdateInfor.Location.Y + 10);
                labelUpdateprogress.Location = new Point(labelUpdateprogress.Location.X, labelUpdateprogress.Location.Y + 10);
                labelUpdateSucess.Location = new Point(labelUpdateSucess.Location.X, labelUpdateSucess.Location.Y + 10);
                progressBarupdate.Location= new Point(progressBarupdate.Location.X, progressBarupdate.Location.Y + 10);
               this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.atheris;
            }
            else if (Common.updateInfo.GetDockPID() == "0094")
            {

                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.shrinkorochiV2;
            }
            else if (Common.updateInfo.GetDockPID() == "0F2C")
            {

                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.rzr_chromaARGBWireless;
            }
            else if (Common.updateInfo.GetDockPID() == "009C")
            {
               this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.dav2xhyper;
            }
            else if (Common.updateInfo.GetDockPID() == "0F36")
            {
                 
               
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.rzr_chromapillow ;
                // The update button is relabelled as exit, so a later click on it closes the form
                // through buttonUpdate_Click instead of starting another update.
                buttonCancel.Text=BLECustomerFWUNew.Resx.ResourceStr.cancel;
                buttonUpdate.Text = BLECustomerFWUNew.Resx.ResourceStr.exit;

                // Load waits here until StartUpdate has enabled notifications and queued the first
                // worker. The rest of the transfer then runs through the notification handler.
                await StartUpdate();
               
                
            }
            else if (Common.updateInfo.GetDockPID() == "00B4")
            {
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.NagaV2Hyperspeed;
            }
            else if (Common.updateInfo.GetDockPID() == "009A")
            {
                this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.ProClickMini;
            }

        }

        /// <summary>
        /// The button's current text chooses the action. The version-reply handler sets it to next
        /// or exit once no update is needed. Next opens the summary page, exit closes everything,
        /// and any other text starts the update.
        /// </summary>
        private async void buttonUpdate_Click(object sender, EventArgs e)
        {

            if (buttonUpdate.Text == BLECustomerFWUNew.Resx.ResourceStr.next)
            {
                Common.NextPage = PageIndex.FormSummary;
                this.Close();

            }
            else if(buttonUpdate.Text == BLECustomerFWUNew.Resx.ResourceStr.exit)
            {
                Common.NextPage = PageIndex.Close;
                this.Close();
            }
            else
            {
                await StartUpdate();
            }



        }

        /// <summary>
        /// Resets all transfer state, locks both buttons, subscribes to control-point replies and
        /// turns notifications on before the first select request. The device's replies drive every
        /// later step.
        /// </summary>
        private async Task StartUpdate()
    {


 			// This blocks the calling thread, which is the UI thread when the caller is Load or
 			// the click handler, for one second.
 			System.Threading.Thread.Sleep(1000);
			
            // Fresh counters for a new attempt. After this line only MouseFail and the no-response
            // timer change the retry counter.
            updaterfailretry=0;
            delayornot = false;
            // Both buttons stay disabled while the transfer runs. Only the fail dialog's cancel
            // branch, the version-check timeout or an accepted version reply enables a button
            // again.
            buttonCancel.Enabled = false;
            buttonUpdate.Enabled = false;
            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_disabled ;
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_disabled;
            progressBarupdate.Visible = true;
            labelPromptMessage.ForeColor = Common.greendarktheme;
            // The transfer starts from object 0 of the init packet with empty CRCs, so the first
            // checksum reply is compared against only the bytes sent from now on.
            curpktno = 0;
            initpktcrc.ResetCRC();
            Fwdatacrc.ResetCRC();
            labelUpdateprogress.Visible = true;
            labelUpdateInfor.ForeColor = Common.lightgray;
            labelUpdateprogress.ForeColor = Common.lightgray;
            Common.SetProgressValue(progressBarupdate, 0);
            // The warning shown during the transfer depends on the dock PID. 0F2C, four listed
            // PIDs and all others each get their own resource string.
            if (Common.updateInfo.GetDockPID() == "0F2C")
            {
                labelPromptMessage.Text = BLECustomerFWUNew.Resx.ResourceStr.NounplugARGB;
            }
            else if(Common.updateInfo.GetDockPID() == "009C" ||Common.updateInfo.GetDockPID() == "00B4"|| Common.updateInfo.GetDockPID() == "00B9" || Common.updateInfo.GetDockPID() == "009A")
            {
                labelPromptMessage.Text = BLECustomerFWUNew.Resx.ResourceStr.Nounplugmouse;
            }
            else
            {
                labelPromptMessage.Text = BLECustomerFWUNew.Resx.ResourceStr.Nounplug;
            }

        try
        {

            // The handler is subscribed before notifications are switched on, so the first reply
            // cannot arrive without a listener.
            Common.dfuctlCharacteristic.ValueChanged += DfuctlCharacteristic_ValueChanged;

           // Notifications are switched off, then back on after one second, before any request is
           // written. The same sequence is used when the no-response timer retries.
           GattCommunicationStatus statusCCCD= await Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);
          
           
         
            System.Threading.Thread.Sleep(1000); 
            statusCCCD= await Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
         
            // RunWorkerAsync throws InvalidOperationException on a busy worker, so the start is
            // skipped if an earlier select is still running.
            if(!backgroundWorkerSelInitPKT.IsBusy)
                 backgroundWorkerSelInitPKT.RunWorkerAsync();
           
        }
        catch (Exception ex)
        {
            // Any exception from subscribing or writing the descriptor ends up in a message box,
            // and no worker is started.
            System.Windows.Forms.MessageBox.Show("MouseUpdate_ButtonUpdater:"+ex.Message);

            
        }

    }






        #endregion


        //For background worker delegate
        #region background
        private static void DataDefault(byte[] data)
        {
            // Sets every byte of the array to 0xFF, whatever its length. An empty array is left
            // unchanged.
            for (int i = 0; i < data.GetLength(0); i++)
                data[i] = 0xFF;

        }
        private void backgroundWorkerCheckDfu_DoWork(object sender, DoWorkEventArgs e)
        {

        }

       

        private void backgroundWorkerCheckDfu_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


        }


        #endregion


        /// <summary>
        /// Every label, the progress bar and both buttons route their presses here, so a drag can
        /// start anywhere on the borderless form.
        /// </summary>
        private void MouseUpdate_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
           
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            lastPoint = new Point(e.X, e.Y);
        }

        private void MouseUpdate_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // While the left button is held, the form moves by the pointer's distance from the
            // press point. For example, pressing at (10,10) and moving to (15,12) shifts the form
            // 5 px right and 2 px down.
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }

        /// <summary>
        /// The hover, normal, pressed and focus images are swapped by these handlers and by the
        /// Enter and Leave handlers further down.
        /// </summary>
        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
           
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
           
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {

            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {

            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_normal;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
           // This branch checks the mouse PID, not the dock PID. For 0F36 skipping closes the
           // application, and for every other PID it goes on to the summary page.
           if ( Common.updateInfo.GetMousePID()=="0F36")
           {
               Common.NextPage = PageIndex.Close;
           }
           else
           {
               Common.NextPage = PageIndex.FormSummary;
           }
            this.Close();
        }




        /// <summary>
        /// Sends the select request for the init packet object type. Case 0x06 of
        /// DfuctlCharacteristic_ValueChanged handles the reply.
        /// </summary>
        private async void backgroundWorkerSelInitPKT_DoWork(object sender, DoWorkEventArgs e)
        {

            // From here on the control-point handler uses the init packet's length, maximum, total
            // and CRC.
            curState = eState.STATE_SEL_INITPKT;

            // The no-response timer is stopped before the write and armed only once the write
            // succeeded. Its 10 seconds therefore count from a request the device accepted.
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();

            DataWriter datawr = new DataWriter();

            // Byte 0 is the select opcode that the reply handler matches in case 0x06, and byte 1
            // chooses the init packet type. The firmware select uses 0x02 here.
            byte[] data = new byte[2] { 0x06, 0x01 };
            datawr.WriteBytes(data);
            try
            {


                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawr.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;
            }

            if (status != GattCommunicationStatus.Success)
            {
                // A refused or thrown write counts as a failure and goes to MouseFail, which
                // restarts or gives up. Here the timer is not armed.
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }



        }

        /// <summary>
        /// Sends the create request for the next init packet object. The reply handler's case 0x01
        /// then starts the data send worker.
        /// </summary>
        private async void backgroundWorkerCreate_DoWork(object sender, DoWorkEventArgs e)
        {

            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();



            DataWriter datawriter = new DataWriter();
            // Byte 0 is the create opcode, byte 1 the init packet type, and bytes 2 to 5 are
            // filled below with the object size.
            byte[] data = new byte[6] { 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 };

            int curpktlen = 0;

            if (curpktno == initpkttotal - 1)
            {

                // The last packet carries what is left of the init packet. For example, 300 bytes
                // with initpktmax 256 gives 44 for the last packet, and 512 bytes gives 256.
                curpktlen = (int)(Common.GetInitPKTLen() - curpktno * initpktmax);

            }
            else
            {
                curpktlen = (int)initpktmax;
            }
            // BitConverter writes the size in the machine's byte order, which is little-endian on
            // Windows. For example, 256 is written as 00 01 00 00 and 44 as 2C 00 00 00.
            byte[] arrbyte = BitConverter.GetBytes(curpktlen);
            data[2] = arrbyte[0];
            data[3] = arrbyte[1];
            data[4] = arrbyte[2];
            data[5] = arrbyte[3];
            datawriter.WriteBytes(data);
            try
            {


                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;
            }

            if (status != GattCommunicationStatus.Success)
            {
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }

        }

        /// <summary>
        /// Streams one init packet object to the packet characteristic in chunks of up to 20 bytes,
        /// adds each chunk to the running CRC and then asks for the checksum. The object length
        /// arrives as the worker argument.
        /// </summary>
        private async void backgroundWorkerinitpktdatasend_DoWork(object sender, DoWorkEventArgs e)
        {



            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();
            int byte_to_be_read = Convert.ToInt32(e.Argument);
            // The file is opened again for every object and positioned at that object's first
            // byte. For example, object 1 with a maximum of 256 starts at byte 256.
            FileStream fwfilere = System.IO.File.OpenRead(Common.GetFWFileName(true));
            fwfilere.Position = curpktno * initpktmax;
            // The progress handler for this worker has an empty body, so this report changes
            // nothing on screen.
            backgroundWorkerinitpktdatasend.ReportProgress(0);


            DataWriter datawriter = new DataWriter();

            byte[] arrByteValue = new byte[20];
            int readlen = 0;
            int progress = 0;
            // Chunks are at most 20 bytes. A 44-byte object goes out as 20, 20 and 4 bytes. A
            // zero-length argument skips the loop and sends only the checksum request.
            while (byte_to_be_read > progress)
            {

                readlen = fwfilere.Read(arrByteValue, 0, Math.Min(20, byte_to_be_read - progress));
                // A short chunk is copied into an exact-size array, so stale bytes from the
                // previous chunk go neither into the CRC nor onto the air.
                if (readlen < 20)
                {
                    byte[] temparrbytevaue;
                    temparrbytevaue = new byte[readlen];
                    System.Array.Copy(arrByteValue, temparrbytevaue, readlen);
                    initpktcrc.AddData(temparrbytevaue);
                    datawriter.WriteBytes(temparrbytevaue);
                }
                else
                {
                    initpktcrc.AddData(arrByteValue);
                    datawriter.WriteBytes(arrByteValue);
                }
                progress += readlen;

                try
                {
                    // The chunks are written without response. The device confirms them only
                    // through the CRC in the checksum reply.
                    status = await Common.dfupktCharacteristic.WriteValueAsync(datawriter.DetachBuffer(), GattWriteOption.WriteWithoutResponse);
                }
                catch (Exception)
                {
                    status = GattCommunicationStatus.Unreachable;
                }

                if (status != GattCommunicationStatus.Success)
                {
                    // On a failed chunk the file is closed and the object is abandoned. MouseFail
                    // then restarts the transfer from the init-packet select.
                    fwfilere.Close();
                    MouseFail();
                    return;
                }

            }
            fwfilere.Close();
            // The object counts as sent before the checksum request, and the handler's offset
            // check relies on that.
            curpktno += 1;

            if (status == GattCommunicationStatus.Success)
            {
                // DetachBuffer has left the writer empty, so this buffer holds only the single
                // checksum request byte, which the handler matches as case 0x03.
                datawriter.WriteByte(0x03);

                try
                {
                   
                    status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
                }
                catch (Exception)
                {
                    status = GattCommunicationStatus.Unreachable;
                }

                if (status != GattCommunicationStatus.Success)
                {
                    MouseFail();
                }
                else
                {
                    timersendsuccessnoresponse.Enabled = true;
                    timersendsuccessnoresponse.Start();
                }

            }

        }

        private void backgroundWorkerinitpktdatasend_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Sends the single-byte execute request that makes the device accept the object it has
        /// checked. Case 0x04 of the reply handler decides what comes next.
        /// </summary>
        private async void backgroundWorkerexcutecmd_DoWork(object sender, DoWorkEventArgs e)
        {

            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();


            DataWriter datawriter = new DataWriter();
            datawriter.WriteByte(0x04);
            try
            {
                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;
            }

            if (status != GattCommunicationStatus.Success)
            {
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }






        }

        /// <summary>
        /// Sends the select request for the firmware object type. This switches curState, so later
        /// replies use the firmware length, maximum and CRC.
        /// </summary>
        private async void backgroundWorkerSelFWdata_DoWork(object sender, DoWorkEventArgs e)
        {
            curState = eState.STATE_SEL_FWDATA;
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();


            DataWriter datawriter = new DataWriter();
            // Same select opcode as for the init packet. The second byte 0x02 chooses firmware
            // data.
            byte[] data = new byte[2] { 0x06, 0x02 };

            datawriter.WriteBytes(data);

            try
            {
                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;



            }

            if (status != GattCommunicationStatus.Success)
            {
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }




        }

        /// <summary>
        /// Sends the create request for the next firmware object, with the same layout as the
        /// init-packet create and type byte 0x02.
        /// </summary>
        private async void backgroundWorkerCreateFWdata_DoWork(object sender, DoWorkEventArgs e)
        {

            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();

            DataWriter datawriter = new DataWriter();
            byte[] data = new byte[6] { 0x01, 0x02, 0x00, 0x00, 0x00, 0x00 };


            int curpktlen = 0;

            // This is the last object only when curpktno equals fwdatatotal - 1. Every earlier
            // object uses the full maximum.
            if (curpktno == fwdatatotal - 1)
            {

                // This is the same rule as for the init packet, applied to the firmware length and
                // fwdatamax.
                curpktlen = (int)(Common.GetFWLen() - curpktno * fwdatamax);

            }
            else
            {
                curpktlen = (int)fwdatamax;
            }

            byte[] arrbyte = BitConverter.GetBytes(curpktlen);
            data[2] = arrbyte[0];
            data[3] = arrbyte[1];
            data[4] = arrbyte[2];
            data[5] = arrbyte[3];
            datawriter.WriteBytes(data);
            try
            {


                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;
            }

            if (status != GattCommunicationStatus.Success)
            {
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }





        }

        /// <summary>
        /// Streams one firmware object in 20-byte chunks, updates the progress bar after each
        /// accepted chunk, then asks for the checksum. Its Result is read by the RunWorkerCompleted
        /// handler.
        /// </summary>
        private async void backgroundWorkerfwdatasend_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the user's culture so that the localized status text set
            // below matches the rest of the UI.
            CLocalize cl = CLocalize.getInstance();
            System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();
            // The completion handler starts the firmware select only for a Result of 0, and this
            // worker sets it to 1.
            e.Result = 1;//"send fail";
            int byte_to_be_read = Convert.ToInt32(e.Argument);
            FileStream fwfilere = System.IO.File.OpenRead(Common.GetFWFileName(false));
            fwfilere.Position = curpktno * fwdatamax;
            Common.SetCtrText(labelUpdateInfor, BLECustomerFWUNew.Resx.ResourceStr.updatefw, Common.lightgray);


            DataWriter datawriter = new DataWriter();
            // Number of chunks, rounded up. For example, 4096 bytes gives 204 full chunks plus one
            // chunk of 16, which is 205.
            int packets = byte_to_be_read / 20;
            if (byte_to_be_read % 20 != 0)
                packets++;

            byte[] arrByteValue = new byte[20];
            int progress = 0;
           
           
            while (progress < packets)
            {
                // Clears the 20-byte buffer before each chunk.
                Array.Clear(arrByteValue, 0, 20);
                if (progress == packets - 1 && byte_to_be_read % 20 != 0)
                {
                    // The final short chunk uses an array of exactly the remainder, so the CRC and
                    // the write cover only the object's real bytes.
                    arrByteValue = new byte[byte_to_be_read % 20];

                }


                fwfilere.Read(arrByteValue, 0, arrByteValue.Length);
                Fwdatacrc.AddData(arrByteValue);
                datawriter.WriteBytes(arrByteValue);
                if (!device.IsWin10orGreater())
                {
                    // This pacing applies only below Windows 10.
                    System.Threading.Thread.Sleep(20);//to avoid the get of ack timeout 
                }


              try
               {
                    status = await Common.dfupktCharacteristic.WriteValueAsync(datawriter.DetachBuffer(), GattWriteOption.WriteWithoutResponse);
                    
              }
              catch (Exception)
              {
                status = GattCommunicationStatus.Unreachable;
              }



               if(status != GattCommunicationStatus.Success)
               {
                   fwfilere.Close();
                   MouseFail();
                   return;
               }
                else
               {
                   // The percentage is taken over the whole firmware file, not the current object.
                   // For example, position 20480 of 40960 shows 50%. The arithmetic is done in
                   // long, so large files don't overflow before the division.
                   Common.SetProgressValue(progressBarupdate, (int)(fwfilere.Position * 100 / Common.GetFWLen()));
                    Common.SetCtrText(labelUpdateprogress, (fwfilere.Position * 100 / Common.GetFWLen()).ToString() + "%", Common.lightgray);
                }
                progress += 1;
            }
            fwfilere.Close();
        
            // As with the init packet, the object counts as sent before its checksum request.
            curpktno += 1;

            // The writer is empty again after the last DetachBuffer, so only the checksum request
            // byte is sent.
            datawriter.WriteByte(0x03);

            try
            {
                status = await Common.dfuctlCharacteristic.WriteValueAsync(datawriter.DetachBuffer());
            }
            catch (Exception)
            {
                status = GattCommunicationStatus.Unreachable;
            }

            if (status != GattCommunicationStatus.Success)
            {
                MouseFail();
            }
            else
            {
                timersendsuccessnoresponse.Enabled = true;
                timersendsuccessnoresponse.Start();
            }






         

        }

        /// <summary>
        /// Runs after the last firmware object is executed and asks the device for its firmware
        /// version. RdCharacteristic_ValueChanged handles the reply, and timerCheckVer reports a
        /// failure if no accepted reply comes within 5 seconds.
        /// </summary>
        private async void backgroundWorkerCheckVer_DoWork(object sender, DoWorkEventArgs e)
        {
            Common.rdCharacteristic.ValueChanged += RdCharacteristic_ValueChanged;
            // Without a service nothing is sent and no timer is armed, so the buttons stay locked.
            if (Common.Service != null)
            {
                // Up to 5 tries. Each waits one second, switches the read characteristic's
                // notifications off and back on, and then writes the request. The first accepted
                // write arms the timer and ends the loop. Exceptions only move on to the next try.
                for (int times = 0; times < 5; times++)
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        await Common.rdCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);
                        System.Threading.Thread.Sleep(1000);
                        if (await Common.rdCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify) == GattCommunicationStatus.Success)
                        {
                            // curcmd is set before the write, so the reply handler already accepts
                            // a reply that comes back before the write call returns.
                            curcmd = FWCMD.GET_FWVER;
                            DataWriter datawriter = new DataWriter();
                            byte[] data = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };
                            datawriter.WriteBytes(data);

                            if (await Common.wrCharacteristic.WriteValueAsync(datawriter.DetachBuffer()) == GattCommunicationStatus.Success)
                            {
                                timerCheckVer.Enabled = true;
                                timerCheckVer.Start();
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

		/// <summary>
		/// Shared failure path for every refused write, unexpected reply or checksum mismatch. It
		/// increments the common retry counter and either restarts the whole transfer from the
		/// init-packet select or shows the fail dialog.
		/// </summary>
		private void MouseFail()
		{
			CLocalize cl = CLocalize.getInstance();
			System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();
			// The no-response timer is stopped first, so a late timeout cannot count the same
			// failure a second time.
			timersendsuccessnoresponse.Enabled = false;
			timersendsuccessnoresponse.Stop();
			updaterfailretry = updaterfailretry + 1;

			// While the counter is at most Common.MSUnReach, both CRCs and the object count are
			// cleared and the select worker is started again. The IsBusy check avoids the
			// exception RunWorkerAsync throws on a busy worker.
			if (updaterfailretry <= Common.MSUnReach)
			{
				curpktno = 0;
				initpktcrc.ResetCRC();
				Fwdatacrc.ResetCRC();
				
				curState = eState.STATE_SEL_FWDATA;
				if (!backgroundWorkerSelInitPKT.IsBusy)
					backgroundWorkerSelInitPKT.RunWorkerAsync();  
				
			}
			else
			{
				ShowUpdateFailMsgBox();
			}



		}

		/// <summary>
		/// Asks the user to retry or cancel. Retry closes this form after choosing the reconnect
		/// page that fits the OS and the dock PID. Cancel leaves the form open with a red failure
		/// text and an enabled cancel button.
		/// </summary>
		private void ShowUpdateFailMsgBox()
		{
			if (System.Windows.Forms.MessageBox.Show(BLECustomerFWUNew.Resx.ResourceStr.mousefail, this.Text, System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Warning) == DialogResult.Retry)
			{
				// On the Windows 8.1 path the next page is RemoveDFUMS. On other systems the DFU
				// connection flag is cleared, and the next page is the 0F36-specific connect page
				// or the general DFU reconnect page.
				if (Common.iswin8point1(device) == true)
				{
					Common.NextPage = PageIndex.RemoveDFUMS;
					Common.CloseWinForm(this);
				}
				else
				{
					Common.dfuconn = false;
					if (Common.updateInfo.GetDockPID() == "0F36")
						Common.NextPage = PageIndex.ConectAtherisMS;
					else
						Common.NextPage = PageIndex.ConectDFUMS;  //reconnect DFUMS
					Common.CloseWinForm(this);
				}
				


			}
			else
            {
                Common.SetCtrText(labelUpdateInfor, BLECustomerFWUNew.Resx.ResourceStr.updatefail , Color.Red);

				EnableMyButton(buttonCancel, true, global::BLECustomerFWUNew.Properties.Resources.button_cancel_normal);
			}
		}

		/// <summary>
		/// Fires when no control-point reply arrived within 10 seconds of a request. While the
		/// shared counter allows it, notifications are reset and the transfer restarts from the
		/// init-packet select.
		/// </summary>
		private async void timersendsuccessnoresponse_Tick(object sender, EventArgs e)
		{
			CLocalize cl = CLocalize.getInstance();
			System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();
			timersendsuccessnoresponse.Enabled = false;
			timersendsuccessnoresponse.Stop();
			updaterfailretry = updaterfailretry + 1;
			// This path is limited by Common.MAX_RETRY and MouseFail by Common.MSUnReach, but both
			// add to the same counter.
			if (updaterfailretry <= Common.MAX_RETRY)
			{
				try
				{
					GattCommunicationStatus statusCCCD = await Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);



				System.Threading.Thread.Sleep(1000);
					statusCCCD = await Common.dfuctlCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);

				// The transfer restarts from packet 0 only if notifications were turned back on.
				// Otherwise, as when the device can't be reached, it is a failure for MouseFail.
				if (statusCCCD == GattCommunicationStatus.Success)
				{
					curpktno = 0;
					initpktcrc.ResetCRC();
					Fwdatacrc.ResetCRC();
					
					if(!backgroundWorkerSelInitPKT.IsBusy)
						backgroundWorkerSelInitPKT.RunWorkerAsync();  
				}
				else
				{
					MouseFail();
				}
				}
				catch(Exception ex)
				{
					MouseFail();
				}
			}
			else
			{
				ShowUpdateFailMsgBox();
			}



        }

        /// <summary>
        /// Fits the header text, places the buttons at the bottom right and, after a reconnect,
        /// asks for the device version again. It rebuilds the GATT service whenever the version
        /// request throws.
        /// </summary>
        private async void MouseUpdate_Shown(object sender, EventArgs e)
        {
            // Closing is the default next page. The button handlers and the fail dialog overwrite
            // it before they close the form.
            Common.NextPage = PageIndex.Close;
            // The header is AutoSize, so its width follows the font. The font shrinks by 1 point
            // per pass until the header fits the form width minus 48 px, which is 672 px for a 720
            // px form.
            while (labelHeader.Width > (this.Width - 48))
            {
              labelHeader.Font = new Font(this.labelHeader.Font.FontFamily, this.labelHeader.Font.Size - 1);
            }
            
            // The update button sits 40 px from the right edge. With a 720 px form and a 90 px
            // button that gives x 590, the designer's value. Its y depends on
            // Common.hspacebtnbottom.
            this.buttonUpdate.Location  = new Point(this.Size.Width-buttonUpdate.Width - 40, this.Size.Height-buttonUpdate.Height- Common.hspacebtnbottom);
            // The cancel button sits Common.wspacebutton pixels to the left of the update button,
            // on the same row.
            this.buttonCancel.Location = new Point(this.buttonUpdate.Location.X- Common.wspacebutton-buttonCancel.Width, this.buttonUpdate.Location.Y);
            
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();

            if (Common.reconnect == true)
            {
                // The flag is cleared first, so the version query runs once per reconnect even if
                // the form is shown again.
                Common.reconnect = false;
                try
                {
                    Common.rdCharacteristic.ValueChanged += RdCharacteristic_ValueChanged;
                    // Up to Common.MAX_RETRY version requests. An accepted write ends the loop. A
                    // thrown write triggers a rebuild of the service, and the next pass uses the
                    // new characteristics.
                    for (int times = 0; times < Common.MAX_RETRY; times++)
                    {
                        try
                        {
                            curcmd = FWCMD.GET_FWVER;
                            DataWriter datawriter = new DataWriter();
                            byte[] data = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x81, 0x00, 0x00 };
                            datawriter.WriteBytes(data);

                            if (await Common.wrCharacteristic.WriteValueAsync(datawriter.DetachBuffer()) == GattCommunicationStatus.Success)
                            {
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // The old service is disposed and the characteristics are cleared
                            // before the rebuild, so no stale objects remain if no matching device
                            // is found.
                            Common.Service?.Dispose();
                            Common.Service = null;
                            Common.wrCharacteristic = null;
                            Common.rdCharacteristic = null;

                            int index = 0;
                            string searchid = "";
                            DeviceInformationCollection Collection = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(Common.razerserviceguid));

                            if (Collection.Count > 0)
                            {
                               for (int i = 0; i < Collection.Count; i++)
                               {
                                  searchid = Collection[i].Id;
                                  // A device interface is used only if its id contains both the
                                  // mouse VID and the mouse PID strings.
                                  if (searchid.Contains(Common.updateInfo.GetMouseVID()) == true && searchid.Contains(Common.updateInfo.GetMousePID()) == true)
                                  {
                                        int len = 12;
                                        // Takes the 12 characters that end just before the first
                                        // '#' after "PID". The upper-cased copy is used only to
                                        // locate "PID", and the substring comes from the original
                                        // id.
                                        index = searchid.IndexOf('#', searchid.ToUpper().IndexOf("PID")) - len;
                                        // The 12 characters are parsed as a hexadecimal number,
                                        // and the stored DFU address is that value plus 1.
                                        // Characters that are not hex make Convert throw, and the
                                        // outer catch ends the whole retry loop.
                                        Common.SetDFUMac(Convert.ToUInt64(searchid.Substring(index, len), 16) + 1);

                                        Common.Service = await GattDeviceService.FromIdAsync(Collection[i].Id);
                                        if (Common.Service != null)
                                        {
                                            try
                                            {
                                                // Each characteristic is taken only if the service
                                                // offers one. The read characteristic gets the
                                                // version-reply handler again because it is a new
                                                // object.
                                                var WCharacteristic = Common.Service.GetCharacteristics(Common.razerwrCharacteristicguid);
                                                if (WCharacteristic.Count > 0)
                                                    Common.wrCharacteristic = WCharacteristic[0];

                                                var RCharacteristic = Common.Service.GetCharacteristics(Common.razerrdCharacteristicguid);
                                                if (RCharacteristic.Count > 0)
                                                {
                                                    Common.rdCharacteristic = RCharacteristic[0];
                                                    Common.rdCharacteristic.ValueChanged += RdCharacteristic_ValueChanged;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                  }

                               }

                            }
                            else
                            {
                                // When no device offers the service, the mouse is marked as
                                // disconnected.
                                Common.mouseconn = false;
                            }
                            Collection = null;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Handles replies on the read characteristic while a version request is pending. It
        /// compares the reported version with the target and either enables Update or shows the
        /// no-update-needed state with Next or Exit.
        /// </summary>
        private void RdCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {

            CLocalize cl = CLocalize.getInstance();
            System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();
			byte[] rd;
			CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out rd);
			if (curcmd == FWCMD.GET_FWVER)
			{

				try
				{
					String fwver = "";


					// A reply is accepted only when its first byte is at least 0x01 and its eighth
					// byte is 0x02. Other replies leave the version timer running. A reply shorter
					// than 8 bytes throws, and the empty catch below drops it.
					if (rd[0] >= 0x01 && rd[7] == 0x02)
					{
						timerCheckVer.Stop();
                        timerCheckVer.Enabled = false;
                        
						// The first three bytes become the version text. For example, bytes 1, 2
						// and 3 give "1.02.03".
						fwver = string.Format("{0:D}.{1:D2}.{2:D2}", rd[0], rd[1], rd[2]);


						Common.updateInfo.SetCurMouseFWVer(fwver);

						// The versions are compared as numbers, whatever their field widths.
						int issame = new Version(fwver).CompareTo(new Version(Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer())));
						Common.updateInfo.SetMouseSameVer(issame);
						// Only a lower device version enables the Update button and colours the
						// target version green. An equal or higher version takes the
						// no-update-needed branch.
						if (issame < 0) //the current fw is lower than new fw
						{
							EnableMyButton(buttonUpdate, true, global::BLECustomerFWUNew.Properties.Resources.button_update_normal);

		                            if (Common.updateInfo.GetDockPID() == "0249")
		                            {
									    Common.SetCtrText(labelCurFWver, BLECustomerFWUNew.Resx.ResourceStr.kbver + fwver, Common.lightgray);
									}
		                            else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36")
		                            {
									    Common.SetCtrText(labelCurFWver, BLECustomerFWUNew.Resx.ResourceStr.devicever + fwver, Common.lightgray);
									}   
		                            else
		                            {
									    Common.SetCtrText(labelCurFWver, BLECustomerFWUNew.Resx.ResourceStr.mousever + fwver, Common.lightgray);
									}




													Common.SetCtrText(labeltargetver, BLECustomerFWUNew.Resx.ResourceStr.newver + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()),Common.greendarktheme);


						}
						else
						{
							//same then don't have to update firmware
							Common.SetControlVisiable(labelUpdateSucess, true);
							Common.SetCtrText(labelUpdateSucess, BLECustomerFWUNew.Resx.ResourceStr.updatesuccessful, Common.greendarktheme);

							// These notes go through BeginInvoke because the rich text box belongs
							// to the form's thread. The box is hidden while its text and
							// formatting change and shown again afterwards. The checks use the
							// mouse PID, not the dock PID.
							if (Common.updateInfo.GetMousePID() == "0F2D")
							{
								this.BeginInvoke((MethodInvoker)delegate ()
									{
										rtbNotereset.Visible = false;
										rtbNotereset.SelectionFont = new Font(rtbNotereset.Font, FontStyle.Regular);
										rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
										rtbNotereset.ForeColor = Color.White;
										rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.ARGBnoneedupdate;
										rtbNotereset.SelectAll();
										rtbNotereset.Visible = true;
									}
								);
							}
							else if (Common.updateInfo.GetMousePID() == "009D" || Common.updateInfo.GetMousePID() == "00B5" || Common.updateInfo.GetMousePID() == "00BA" || Common.updateInfo.GetMousePID() == "009B")
							{
								this.BeginInvoke((MethodInvoker)delegate ()
									{
										rtbNotereset.Visible = false;
										rtbNotereset.SelectionFont = new Font(rtbNotereset.Font, FontStyle.Regular);
										rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
										rtbNotereset.ForeColor = Color.White;
										rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.mousenoneedupdate;
										rtbNotereset.SelectAll();
										rtbNotereset.Visible = true;
									}
								);
							}
                            else if (Common.updateInfo.GetMousePID() == "0F36")
                            {
                                this.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    rtbNotereset.Visible = false;
                                    rtbNotereset.SelectionFont = new Font(rtbNotereset.Font, FontStyle.Regular);
                                    rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
                                    rtbNotereset.ForeColor = Color.White;
                                    rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.devicewithnewver;
                                    rtbNotereset.SelectAll();
                                    rtbNotereset.Visible = true;
                                }
                                );
                            }
                            else
                            {
								Common.SetControlVisiable(rtbNotereset, false);
							}
							// The device-version label is hidden, and the target label shows the
							// version with the device prefix, so only one version remains on
							// screen.
							Common.SetControlVisiable(labelCurFWver, false);
							if (Common.updateInfo.GetDockPID() == "0249")
							{
								Common.SetCtrText(labeltargetver, BLECustomerFWUNew.Resx.ResourceStr.kbver + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()), Common.lightgray);
							}
							else if (Common.updateInfo.GetDockPID() == "0F2C" || Common.updateInfo.GetDockPID() == "0F36")
							{
								Common.SetCtrText(labeltargetver, BLECustomerFWUNew.Resx.ResourceStr.devicever + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()), Common.lightgray);
							}
							else
							{
								Common.SetCtrText(labeltargetver, BLECustomerFWUNew.Resx.ResourceStr.mousever + Common.GetNewFWVer(Common.updateInfo.GetCurMouseFWVer()), Common.lightgray);
							}

                            // This text is what buttonUpdate_Click tests: exit closes the
                            // application for dock PID 0F36, and next opens the summary page.
                            if (Common.updateInfo.GetDockPID() == "0F36")
                            {
                                Common.SetCtrText(buttonUpdate, BLECustomerFWUNew.Resx.ResourceStr.exit, Common.btnfontcolor);
                            }
                            else
                            {
                                Common.SetCtrText(buttonUpdate, BLECustomerFWUNew.Resx.ResourceStr.next, Common.btnfontcolor);
                            }
							 

							EnableMyButton(buttonUpdate, true, global::BLECustomerFWUNew.Properties.Resources.button_update_normal);

							Common.MousePass = true;

                        }




					}



				}
				catch (Exception ex)
				{

				}

			}




		}


        /// <summary>
        /// Reads each answer of the DFU control point (60, the request's opcode, the result, then
        /// its values, little-endian) and starts the worker for the next step: select, create,
        /// send with checksum, execute, for each init packet object and then each firmware object.
        /// An error result, or a checksum that differs from what was sent, goes to MouseFail.
        /// </summary>
        private void DfuctlCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            CLocalize cl = CLocalize.getInstance();
            System.Threading.Thread.CurrentThread.CurrentUICulture = cl.getCulture();
            // Any reply stops the no-response timer. The worker started for the next step arms it
            // again after its own write succeeds.
            timersendsuccessnoresponse.Enabled = false;
            timersendsuccessnoresponse.Stop();
            byte[] rsp;
            CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out rsp);
            if (rsp.Length < 3 || rsp[0] != 0x60 || rsp[2] != 0x01)
            {
                MouseFail();
                return;
            }
            // curState decides which length, maximum, total and CRC the rest of the handler works
            // with.
            bool initpkt = curState == eState.STATE_SEL_INITPKT;
            long len = initpkt ? Common.GetInitPKTLen() : Common.GetFWLen();
            uint max = initpkt ? initpktmax : fwdatamax;
            switch (rsp[1])
            {
                case 0x06:
                    // Select: the largest object, and the offset and CRC the device holds.
                    max = BitConverter.ToUInt32(rsp, 3);
                    offset = BitConverter.ToUInt32(rsp, 7);
                    SelCRC32 = BitConverter.ToUInt32(rsp, 11);
                    curpktno = 0;
                    if (initpkt)
                    {
                        initpktmax = max;
                        // Rounds up: (300 + 256 - 1) / 256 = 2 objects. A reported maximum of 0
                        // makes this division throw.
                        initpkttotal = (int)((len + max - 1) / max);
                        backgroundWorkerCreate.RunWorkerAsync();
                    }
                    else
                    {
                        fwdatamax = max;
                        fwdatatotal = (int)((len + max - 1) / max);
                        backgroundWorkerCreateFWdata.RunWorkerAsync();
                    }
                    break;
                case 0x01:
                    // Create: the object's bytes follow, then the checksum request.
                    int objlen = (int)Math.Min(max, len - curpktno * max);
                    if (initpkt)
                        backgroundWorkerinitpktdatasend.RunWorkerAsync(objlen);
                    else
                        backgroundWorkerfwdatasend.RunWorkerAsync(objlen);
                    break;
                case 0x03:
                    // Checksum: offset and CRC of all bytes of this type the device received.
                    offset = BitConverter.ToUInt32(rsp, 3);
                    uint crc = BitConverter.ToUInt32(rsp, 7);
                    // After both objects of a 300-byte init packet, curpktno is 2, so the expected
                    // offset is min(512, 300) = 300. The CRC must equal the running CRC of every
                    // byte sent for this type.
                    if (offset != Math.Min(curpktno * max, len) || crc != (initpkt ? initpktcrc : Fwdatacrc).CRC)
                    {
                        MouseFail();
                        return;
                    }
                    backgroundWorkerexcutecmd.RunWorkerAsync();
                    break;
                case 0x04:
                    // Execute: the next object, the firmware after the init packet, or, after the
                    // last firmware object, the restarted device is asked its version.
                    if (curpktno < (initpkt ? initpkttotal : fwdatatotal))
                    {
                        if (initpkt)
                            backgroundWorkerCreate.RunWorkerAsync();
                        else
                            backgroundWorkerCreateFWdata.RunWorkerAsync();
                    }
                    else if (initpkt)
                    {
                        backgroundWorkerSelFWdata.RunWorkerAsync();
                    }
                    else
                    {
                        backgroundWorkerCheckVer.RunWorkerAsync();
                    }
                    break;
            }
        }

        private void MouseUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A closed page no longer answers the device.
            if (Common.dfuctlCharacteristic != null)
                Common.dfuctlCharacteristic.ValueChanged -= DfuctlCharacteristic_ValueChanged;
            if (Common.rdCharacteristic != null)
                Common.rdCharacteristic.ValueChanged -= RdCharacteristic_ValueChanged;
        }

		/// <summary>
		/// Starts the firmware select only when the send worker's Result is 0 and the select worker
		/// is free.
		/// </summary>
		private void backgroundWorkerfwdatasend_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{



			if (Convert.ToInt32(e.Result) == 0)
			{
				if (!backgroundWorkerSelFWdata.IsBusy)
					backgroundWorkerSelFWdata.RunWorkerAsync();
			}



		}

        /// <summary>
        /// A press on a button also records the drag anchor, so the form can be dragged from the
        /// buttons too.
        /// </summary>
        private void buttonCancel_MouseDown(object sender, MouseEventArgs e)
        {
            MouseUpdate_MouseDown(sender, e);
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_clicked;
        }


        private void buttonUpdate_MouseDown(object sender, MouseEventArgs e)
        {
            MouseUpdate_MouseDown(sender, e);
            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_click;
        }

        /// <summary>
        /// Keyboard focus shows the same images as mouse hover.
        /// </summary>
        private void buttonCancel_Enter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_Leave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_Enter(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_Leave(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_normal;
        }

        /// <summary>
        /// Fires when no accepted version reply arrived within 5 seconds of the request. The
        /// failure text appears in the note box and only the cancel button becomes usable.
        /// </summary>
        private void timerCheckVer_Tick(object sender, EventArgs e)
        {
            timerCheckVer.Enabled = false;
            timerCheckVer.Stop();
            Common.SetCtrText(rtbNotereset, BLECustomerFWUNew.Resx.ResourceStr.updatefail, Color.Red);

            EnableMyButton(buttonCancel, true, global::BLECustomerFWUNew.Properties.Resources.button_cancel_normal);
        }

        /// <summary>
        /// Fills the note box with a reset message and bolds one phrase inside it. That phrase must
        /// occur in the text, because a selection start of -1 from IndexOf is rejected.
        /// </summary>
        private void layoutmouse()
		{
			rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
			rtbNotereset.ForeColor = Color.White;
			rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.mousereset;
			rtbNotereset.SelectionStart = rtbNotereset.Text.IndexOf(BLECustomerFWUNew.Resx.ResourceStr.noswitchoffmouse);
			rtbNotereset.SelectionLength = BLECustomerFWUNew.Resx.ResourceStr.noswitchoffmouse.Length;
			rtbNotereset.SelectionFont = new Font(rtbNotereset.Font, FontStyle.Bold);
			// Selecting everything afterwards leaves the bold formatting already applied to the
			// phrase.
			rtbNotereset.SelectAll();
		}
		private void layoutARGBMouse()
		{
			rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
			rtbNotereset.ForeColor = Color.White;

			rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.glitterwirelessreset;
			rtbNotereset.SelectionStart = rtbNotereset.Text.IndexOf(BLECustomerFWUNew.Resx.ResourceStr.nopoweroff);
			rtbNotereset.SelectionLength = BLECustomerFWUNew.Resx.ResourceStr.nopoweroff.Length;
			rtbNotereset.SelectionFont = new Font(rtbNotereset.Font, FontStyle.Bold);
			rtbNotereset.SelectAll();
		}

		/// <summary>
		/// Same layout as the two methods above, with plain text and no bold phrase.
		/// </summary>
		private void layoutdef()
		{
			rtbNotereset.SelectionAlignment = HorizontalAlignment.Center;
			rtbNotereset.ForeColor = Color.White;
			rtbNotereset.Text = BLECustomerFWUNew.Resx.ResourceStr.parisreset;
		}

		private void close()
		{
			this.Close();
		}
	}



}
