/*
 * Sends control and status requests to a remote player over HTTP from one background thread, and
 * keeps the parsed replies in MyData. Callers queue named commands with AddCommand. ThreadProc
 * wakes every 50 ms, takes one queued command and lets the matching Cmd method build an HTTP GET
 * into TX and record the expected reply kind in Req. It then opens a new TCP connection, sends the
 * request, collects the reply for a fixed number of ticks, and parses the text after the
 * "Content-Type:" line. The field s steps through send (0), receive (20), parse-and-close (30) and
 * error cleanup (10000). SetIP has to run before requests can connect, and Start before anything
 * is processed.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace WELDEREN
{
public class WinAMP
	{
	/// <summary>
	/// Holds the constructor's third argument as given; nothing in this class reads it.
	/// </summary>
	public string OrigLine ;

	public string IP ;
	public int Port ;
	/// <summary>
	/// State of ThreadProc: 0 idles and sends, 20 receives, 30 parses and closes, 10000 cleans up
	/// after an error. ThreadProc ignores any other value.
	/// </summary>
	public int s ;
	/// <summary>
	/// Receive ticks left in state 20. It is set to 20 after each send, so every reply gets about
	/// 20 × 50 ms = 1 s before it is parsed.
	/// </summary>
	public int Pause ;

	private Socket Skt ;
	private IPEndPoint IPEnd ;
	private Thread t ;
	/// <summary>
	/// Fixed receive buffer, with RXLength as the fill offset. If a reply has more bytes than
	/// remain in the buffer, Receive throws and state 20 catches it.
	/// </summary>
	private byte[] RX = new byte[2048] ;
    private byte[] TX ;
    /// <summary>
    /// Tick length in milliseconds. It sets the sleep in ThreadProc and also converts
    /// MyRequestIntervall into a tick count.
    /// </summary>
    int THREAD_INTERVALL = 50 ;
	int RXLength ;

	string MyIP ;
	int MyPort ;
	string rxmsg ;

	/// <summary>
	/// Kind of the last request built. State 30 uses it to choose a parser, so it must be set
	/// together with TX. Kinds with no parser branch have their reply dropped.
	/// </summary>
	WinAMP_Requests Req ;
	public WinAMP_Data MyData ;
	int MyRequestIntervall ; // in Seconds
	/// <summary>
	/// Ticks left until the next automatic status poll. It counts down only during state-0 ticks.
	/// </summary>
	int MyRequestIntervallCnt ;
	/// <summary>
	/// FIFO queue of WinAMP_Commands. AddCommand appends from any thread and ThreadProc removes
	/// from the front, both under a lock on the list itself.
	/// </summary>
	ArrayList MyCmds = new ArrayList() ;
	/// <summary>
	/// The command ThreadProc dequeued most recently; it is read only to dispatch to a Cmd method.
	/// </summary>
	WinAMP_Commands MyCmd ;
	/// <summary>
	/// Set by every Cmd method that built a request. State 0 clears it and sends TX, so a request
	/// built while the thread is in another state waits until state 0.
	/// </summary>
	bool TxStart ;
	/// <summary>
	/// Volatile, so ThreadProc sees the false written by Stop from another thread and leaves its
	/// loop.
	/// </summary>
	protected volatile bool running ;

    /// <summary>
    /// Zero selects the plain command paths and enables the periodic status polling. Any other
    /// value selects the ALMERIA.HTML paths, and some commands exist only there.
    /// </summary>
    int MyWINAMP ;

///////////////////////////////////////////////////////////////
// Ctor and Dtor
	public WinAMP(int RequestIntervalInSeconds, int WinAMPType, string ALine)
		{
		// Stored only; nothing in this class reads it.
		OrigLine = ALine ;

		MyWINAMP = WinAMPType ;

		// The poll interval is converted to ticks when a poll fires. A value of 0 makes state 0
		// queue a poll on every idle tick.
		MyRequestIntervall = RequestIntervalInSeconds ;
		MyRequestIntervallCnt = 0 ;
		// Socket and endpoint start out null. Until SetIP creates IPEnd, every send attempt fails
		// inside the connect try and ends in state 10000.
		Skt = null ;
		IPEnd = null ;
		t = null ;
		s = 0 ;
		TxStart = false ;
		// Default host text for the Host header; SetIP replaces it.
		MyIP = "127.0.0.255" ;
		MyPort = 502 ;

		// Placeholder values, so readers see defined data before the first poll reply has been
		// parsed.
		MyData.CurrentTitle = "N/A" ;
		MyData.CurrentTimeInMs = 0 ;
		MyData.CurrentTimeInSeconds = 0 ;
		MyData.CurrentTimeAsString = "N/A" ;
		MyData.SongTimeInSeconds = 0 ;
		MyData.SongTimeAsString = "N/A" ;
		MyData.IsPlaying = 0 ;
		MyData.CurrentVolume = 0 ;
		}

	/// <summary>
	/// Closes a socket that is still open when the object is finalized.
	/// </summary>
	~WinAMP()
		{
		if (Skt != null)
			{
			Skt.Close() ;
			Skt = null ;
			}
		}
	////////////////////////////////////////////////////////
	// IP
	public void
	SetIP(string IP, int Port)
		{
		// Scanner turns the address text into the numeric value L that IPEndPoint takes.
		Scanner S = new Scanner() ;
		long L = 0 ;
		S.Load(IP) ;

		// The raw text and port are kept for the Host header of every request, whatever the scan
		// result.
		MyIP = IP ;
		MyPort = Port ;

		// If the text does not scan as an address, L falls back to 0, which makes IPEndPoint use
		// 0.0.0.0.
		if (!S.ScanIP(ref L))
			{
			L = 0 ;
			}

		S = null ;
		IPEnd = null ;
		// Replaces the endpoint. Only the next connection uses it; a request already in flight
		// keeps its socket.
		IPEnd = new IPEndPoint(L, Port) ;
		}


	public string GetIP()
		{
		return MyIP ;
		}


	public int GetPort()
		{
		return MyPort ;
		}
	////////////////////////////////////////////////////////
	// Thread
	public void ThreadProc()
		{

		// Any exception that none of the inner catches handles ends up here, and the thread then
		// ends without notice.
		try
			{
			while (Running)
				{
                    // One tick. Every state advances at most one step per pass.
                    Thread.Sleep(THREAD_INTERVALL);

				switch (s)
					{
					case 0:
						// A poll fires when the counter reaches 0 and then reloads it. For
						// example, with a 5 s interval: 5 * 1000 / 50 = 100 ticks. Ticks spent in
						// states 20 and 30 do not count down, so the real gap is longer.
						if (MyRequestIntervallCnt == 0)
							{
							// We need an update:
							MyRequestIntervallCnt = MyRequestIntervall * 1000 / THREAD_INTERVALL ;
							// Automatic polling runs only for the plain command set. With MyWINAMP
							// nonzero, status is fetched only on explicit request.
							if (MyWINAMP == 0)
								{
								// The poll requests go to the tail, after any commands already
								// queued. Each one then costs a full connect, receive and parse
								// cycle.
								AddCommand("GETCURRENTTITLE", 0) ;
								AddCommand("GETOUTPUTTIME", 0) ;
								AddCommand("GETOUTPUTTIME", 1) ;
								AddCommand("GETVOLUME", 0) ;
								}
							}
						else
							{
							// Just decrease our counter
							MyRequestIntervallCnt -= 1 ;
							}

						// process pending commands
						if (MyCmds.Count >= 1)
							{
							// Count is checked outside the lock. This holds because only this
							// thread removes entries, so a count of at least 1 cannot drop to 0
							// before the lock is taken.
							lock (MyCmds)
								{
								MyCmd = (WinAMP_Commands)MyCmds[0] ;
								MyCmds.RemoveAt(0) ;
								}

							// Only one command is dispatched per idle tick. Unknown names are
							// dropped without effect, and so are commands whose Cmd method builds
							// nothing in the current mode. Parameter is a double, so the index and
							// time-format cases truncate it to int.
							if (MyCmd.Command == "STOP")
								CmdStop() ;
							else if (MyCmd.Command == "PLAY")
								CmdPlay() ;
							else if (MyCmd.Command == "PAUSE")
								CmdPause() ;
							else if (MyCmd.Command == "NEXT")
								CmdNext() ;
							else if (MyCmd.Command == "PREV")
								CmdPrev() ;
							else if (MyCmd.Command == "SKIPNEXT")
								CmdSkipNext() ;
							else if (MyCmd.Command == "SKIPPREV")
								CmdSkipPrev() ;
							else if (MyCmd.Command == "FADEOUTANDSTOP")
								CmdFadeoutAndStop() ;
							else if (MyCmd.Command == "VOLUMEUP")
								CmdVolumeUp() ;
							else if (MyCmd.Command == "VOLUMEDN")
								CmdVolumeDn() ;
							else if (MyCmd.Command == "SETVOLUME")
								CmdSetVolume(MyCmd.Parameter) ;
							else if (MyCmd.Command == "GETCURRENTTITLE")
								CmdGetCurrentTitle() ;
							else if (MyCmd.Command == "GETOUTPUTTIME")
								CmdGetOutputTime((int)MyCmd.Parameter) ;
							else if (MyCmd.Command == "ISPLAYING")
								CmdIsPlaying() ;
							else if (MyCmd.Command == "SHUFFLE_STATUS")
								CmdGetShuffleStatus() ;
							else if (MyCmd.Command == "REPEAT_STATUS")
								CmdGetRepeatStatus() ;
							else if (MyCmd.Command == "GETVOLUME")
								CmdGetVolume() ;
							else if (MyCmd.Command == "GETPLAYLISTPOS")
								CmdGetPlayListPos() ;
							else if (MyCmd.Command == "SETPLAYLISTPOS")
								CmdSetPlayListPos((int)MyCmd.Parameter) ;
							else if (MyCmd.Command == "TOGGLEREPEAT")
								CmdToggleRepeat() ;
							else if (MyCmd.Command == "TOGGLEREPEATALL")
								CmdToggleRepeatAll() ;
							else if (MyCmd.Command == "TOGGLESHUFFLE")
								CmdToggleShuffle() ;
                            else if (MyCmd.Command == "SETBALANCE")
                                CmdSetBalance(MyCmd.Parameter);
                            else if (MyCmd.Command == "PLAYFILE")
                                CmdPlayFile(MyCmd.StrParameter);
                            else if (MyCmd.Command == "CLEARPLAYLIST")
                                CmdClearPlaylist();
							}

						// Runs on the same tick as the dispatch, so a newly built request is sent
						// without waiting a tick.
						if (TxStart)
							{
							TxStart = false ;
							// Each request gets a new socket. States 30 and 10000 close it again,
							// so connections are never reused.
							Skt = null ;

							try
								{
								Skt =  new Socket(
									  IPEnd.AddressFamily, 
									  SocketType.Stream,
									  ProtocolType.Tcp);

								Skt.Connect(IPEnd) ;
								}
							catch (ThreadAbortException)
								{
								// An abort ends ThreadProc immediately; the socket is left to the
								// finalizer.
								return ;
								}

							catch (Exception)
							    {
							    // A failed connect moves to state 10000 but still falls through to
							    // the send below. Send then fails too and its catch keeps the
							    // state at 10000.
							    s = 10000 ;
							    }


							try
								{

							    // A send that does not report every TX byte counts as an error.
							    if (Skt.Send(TX, 0, TX.Length, SocketFlags.None) != TX.Length)
							        {
									s = 10000 ;
							        }
							    else
							        {
							        // Reset Receive:
							        RXLength = 0 ;
							        // The receive buffer is reset and Pause is set before state 20
							        // starts counting down.
							        s = 20 ;
									Pause = 20 ;
							        }
								}
							catch (ThreadAbortException)
								{
								return ;
								}
							catch
								{
								s = 10000 ;
								}

							}
						break ;

					case 20:
						try
							{
							// Drains whatever bytes have arrived on each tick. The state does not
							// end early when the reply is complete; it always waits out Pause.
							int i = Skt.Available ;

							// Read everything that has arrived so far:
							while (i > 0)
								{
								RXLength += Skt.Receive(RX, RXLength, i, SocketFlags.None) ;
								i = Skt.Available ;
								}
							}
						catch (ThreadAbortException)
							{
							return ;
							}
						catch
							{
							// A receive error moves to cleanup.
							s = 10000 ;
							}

						// Just decrease Pause:
						Pause -= 1 ;
						if (Pause <= 0)
							{
							s = 30 ; // Go to next step
							}

						break ;

					case 30:
						// The reply is decoded as ASCII.
						rxmsg = Encoding.ASCII.GetString(RX, 0, RXLength) ;

						string[] Lines ;
						bool AR ;
						string Ersb ;

						int h ;
						int m ;
						int ss ;
						int aa1 ;

						// Every parser below uses the same scan: it joins all nonempty lines after
						// the first line that starts with "Content-Type:". For example, "HTTP/1.1
						// 200 OK\r\nContent-Type: text/html\r\n\r\n1234" gives "1234". A reply
						// split across many lines is joined without separators. Control commands
						// have no branch here, so their replies are read and discarded.
						switch (Req)
							{
                            case WinAMP_Requests.GETCURRENTTITLE:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								// The loop variable s hides the state field only inside this loop;
								// the s = 0 below still sets the field.
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								// An empty body, or no Content-Type line at all, shows "N/A"
								// instead of an empty title.
								if (Ersb != "")
									{
									MyData.CurrentTitle = Ersb ;
									}
								else
									{
									MyData.CurrentTitle = "N/A" ;
									}

								break ;

                            case WinAMP_Requests.GETOUTPUTTIME:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}
								// A reply of "-1" resets all three current-time fields to their
								// placeholders.
								if (Ersb == "-1")
									{
									MyData.CurrentTimeInMs = 0 ;
									MyData.CurrentTimeInSeconds = 0 ;
									MyData.CurrentTimeAsString = "N/A" ;
									}
								else
									{
									try
										{
										// Frmt 0 replies are milliseconds. For example, 3723456 ms
										// → 3723 s; 3723 / 3600 = 1 h, remainder 123; 123 / 60 = 2
										// m, remainder 3 → "01:02:03". Text that does not parse,
										// including an empty body, goes to the catch and resets
										// the fields.
										MyData.CurrentTimeInMs = int.Parse(Ersb);
										MyData.CurrentTimeInSeconds = MyData.CurrentTimeInMs / 1000 ;
                                        ss = MyData.CurrentTimeInSeconds ;
										h = ss / (60 * 60) ;
										ss = ss - h * (60 * 60) ;

										m = ss / 60 ;
										ss = ss - m * 60 ;
										aa1 = ss ;

										MyData.CurrentTimeAsString = h.ToString("00") + ":" + m.ToString("00") + ":" + aa1.ToString("00") ;
										}
									catch (ThreadAbortException)
										{
										return ;
										}
									catch
										{
										MyData.CurrentTimeInMs = 0 ;
										MyData.CurrentTimeInSeconds = 0 ;
										MyData.CurrentTimeAsString = "N/A" ;
										}
									}
								break ;

                            case WinAMP_Requests.GETOUTPUTTIME1:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								if (Ersb == "-1")
									{
									MyData.SongTimeInSeconds = 0 ;
									MyData.SongTimeAsString = "N/A" ;
									}
								else
									{
									try
										{
										// Frmt 1 replies are already seconds. For example, 245 → 0
										// h, 4 m, 5 s → "00:04:05".
										MyData.SongTimeInSeconds = int.Parse(Ersb);
										ss = MyData.SongTimeInSeconds ;
										h = ss / (60 * 60) ;
										ss = ss - h * (60 * 60) ;

										m = ss / 60 ;
										ss = ss - m * 60 ;
										aa1 = ss ;

										MyData.SongTimeAsString = h.ToString("00") + ":" + m.ToString("00") + ":" + aa1.ToString("00") ;
										}
									catch (ThreadAbortException)
										{
										return ;
										}
									catch
										{
										MyData.SongTimeInSeconds = 0 ;
										MyData.SongTimeAsString = "N/A" ;
										}
									}

								break ;

                            case WinAMP_Requests.GETVOLUME:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}		

								try
									{
									// Converts the 0–255 reply to a percent and truncates it: 128
									// → 128 / 255 * 100 ≈ 50.2 → 50. If parsing fails, the
									// previous volume is kept.
									MyData.CurrentVolume = (int)(int.Parse(Ersb) / 255.0 * 100.0) ;
									}
								catch (ThreadAbortException)
									{
									return ;
									}
								catch
									{
									}
								break ;

                            case WinAMP_Requests.GETPLAYLISTPOS:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								try
									{
									// A parse failure leaves the previous position unchanged, as
									// in the status branches below.
									MyData.CurrentPlayListPosition = int.Parse(Ersb) ;
									}
								catch (ThreadAbortException)
									{
									return ;
									}
								catch
									{
									}
								break ;

                            case WinAMP_Requests.ISPLAYING:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								try
									{
									// The raw integer from the body is stored as is.
									MyData.IsPlaying = int.Parse(Ersb) ;
									}
								catch (ThreadAbortException)
									{
									return ;
									}
								catch
									{
									}
								break ;

                            case WinAMP_Requests.SHUFFLE_STATUS:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								try
									{
									MyData.Shuffle_Status = int.Parse(Ersb) ;
									}
								catch (ThreadAbortException)
									{
									return ;
									}
								catch
									{
									}
								break ;

                            case WinAMP_Requests.REPEAT_STATUS:
								// Analyse RX data
								Lines = rxmsg.Split('\r', '\n') ;
								AR = false ;
								Ersb = "" ;
								foreach (string s in Lines)
									{
									// Just look for data after "Content-Type: " until next "\n", "\r" or Ende
									if (s != "")
										{
										if (AR)
											{
											Ersb += s ;
											}
										if (s.StartsWith("Content-Type:"))
											{
											AR = true ;
											}
										}
									}

								try
									{
									MyData.Repeat_Status = int.Parse(Ersb) ;
									}
								catch (ThreadAbortException)
									{
									return ;
									}
								catch
									{
									}
								break ;
							}

						try
							{
							// Shutdown errors are ignored so that Close and the return to state 0
							// always run.
							Skt.Shutdown(SocketShutdown.Both) ;
							}
						catch (ThreadAbortException)
							{
							return ;
							}
						catch
							{
							}
						Skt.Close() ;
						// Idle again; the next tick can dispatch the next queued command.
						s = 0 ;

						break ;

					// Closes and nulls any socket and returns to idle. The failed request is not
					// retried, and MyData keeps its earlier values.
					case 10000:
						if (Skt != null)
							{
							try
								{
								Skt.Shutdown(SocketShutdown.Both) ;
								Skt.Close() ;
								}
							catch (ThreadAbortException)
								{
								return ;
								}
							catch
								{
								}
							Skt = null ;
							}
						s = 0 ;
						break ;

					// Any other value of s makes every tick a no-op until s is set to a handled
					// state.
					default:
						break ;
					} // End of switch
				} // end of while (Running)
			}
		catch
			{
			}
		} // end of ThreadProc

	public bool Running
		{
		set { running = value; }
		get { return running; }
		}


	/// <summary>
	/// Running is set before the thread starts, so the loop runs on its first check. As a
	/// background thread it does not keep the process alive.
	/// </summary>
	public void Start()
		{
		Running = true;
		t = new Thread(new ThreadStart(ThreadProc));
		t.IsBackground = true ;
		t.Start();
		}


	public void Stop()
		{
		// Returning early makes Stop harmless before Start, when t is still null.
		if (Running == false)
			return ;

		Running = false ;
		// Waits for the loop to see Running false. The wait can take as long as the current tick,
		// including a blocking connect.
		t.Join();
		}


	////////////////////////////////////////////////////////
	// General Command Maker:
	private string MakeCmd(string ACmd)
		{
		string ODT ;

			// Builds a browser-style GET for the given path. The Host header uses the text given
			// to SetIP.
			ODT = "GET " + ACmd + " HTTP/1.1\r\n";
			ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
			ODT = ODT + "Accept-Language: de-at\r\n";
			ODT = ODT + "UA-CPU: x86\r\n";
			ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
			ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
			// Keep-Alive is requested, but ThreadProc closes the socket after every reply anyway.
			ODT = ODT + "Connection: Keep-Alive\r\n";
			ODT = ODT + "\r\n";
			ODT = ODT + "\r\n";
			ODT = ODT + String.Empty;
			// Appending String.Empty adds nothing. The trailing NUL char is encoded by ASCII as
			// one 0 byte after the request.
			ODT = ODT + '\0' ;

		return ODT ;
		} // method MakeCmd()

	// Commands
	public void
	CmdStop()
		{
		// All control commands share this pattern: MyWINAMP picks the ALMERIA.HTML path or the
		// plain path, Req records the kind, TX holds the ASCII bytes, the title resets to "N/A"
		// until the next title poll, and TxStart hands the request to state 0.
		string ODT ;

		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?stop") ;
			Req = WinAMP_Requests.GT3_STOP ;
			}
		else
			{
			ODT = MakeCmd("/stop?p=almeria") ;
			Req = WinAMP_Requests.STOP ;
			}
		TX = Encoding.ASCII.GetBytes(ODT) ;
		MyData.CurrentTitle = "N/A" ;
		TxStart = true ;
		}

	// Commands
	public void
	CmdPlay()
		{
		// Same pattern as CmdStop, with the play path.
		string ODT ;

		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?play") ;
			Req = WinAMP_Requests.GT3_PLAY ;
			}
		else
			{
			ODT = MakeCmd("/play?p=almeria") ;
			Req = WinAMP_Requests.PLAY ;
			}
		TX = Encoding.ASCII.GetBytes(ODT) ;
		MyData.CurrentTitle = "N/A" ;
		TxStart = true ;
		}

	// Commands
	public void
	CmdNext()
		{
		// Same pattern, with the next path.
		string ODT ;

		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?next") ;
			Req = WinAMP_Requests.GT3_NEXT ;
			}
		else
			{
			ODT = MakeCmd("/next?p=almeria") ;
			Req = WinAMP_Requests.NEXT ;
			}
		TX = Encoding.ASCII.GetBytes(ODT) ;
		MyData.CurrentTitle = "N/A" ;
		TxStart = true ;
		}

	public void
	CmdPrev()
		{
		// Same pattern, with the prev path.
		string ODT ;

		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?prev") ;
			Req = WinAMP_Requests.GT3_PREV ;
			}
		else
			{
			ODT = MakeCmd("/prev?p=almeria") ;
			Req = WinAMP_Requests.PREV ;
			}
		TX = Encoding.ASCII.GetBytes(ODT) ;
		MyData.CurrentTitle = "N/A" ;
		TxStart = true ;
		}


	public void
	CmdPause()
		{
		// Same pattern, with the pause path.
		string ODT ;

		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?pause") ;
			Req = WinAMP_Requests.GT3_PAUSE ;
			}
		else
			{
			ODT = MakeCmd("/pause?p=almeria") ;
			Req = WinAMP_Requests.PAUSE ;
			}

		TX = Encoding.ASCII.GetBytes(ODT) ;
		MyData.CurrentTitle = "N/A" ;
		TxStart = true ;
		}


	public void
	CmdSkipNext()
		{
		// Exists only in ALMERIA mode. With MyWINAMP 0 nothing is built and TxStart stays false,
		// so the queued command has no effect.
		if (MyWINAMP != 0)
			{
			string ODT ;

			ODT = MakeCmd("/ALMERIA.HTML?forward") ;
			Req = WinAMP_Requests.GT3_SKIPNEXT ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}


	public void
	CmdSkipPrev()
		{
		// ALMERIA-only, like CmdSkipNext.
		if (MyWINAMP != 0)
			{
			string ODT ;

			ODT = MakeCmd("/ALMERIA.HTML?reverse") ;
			Req = WinAMP_Requests.GT3_SKIPPREV ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}


	public void
	CmdFadeoutAndStop()
		{
		string ODT;

		// In ALMERIA mode this sends the plain stop path with Req set to GT3_PAUSE. State 30 has
		// no branch for that kind, so the reply is discarded either way.
		if (MyWINAMP != 0)
			{
			ODT = MakeCmd("/ALMERIA.HTML?stop");
			Req = WinAMP_Requests.GT3_PAUSE;
			}
		else
			{
			ODT = MakeCmd("/fadeoutandstop?p=almeria");
			Req = WinAMP_Requests.FADEOUTANDSTOP;
			}

		TX = Encoding.ASCII.GetBytes(ODT);
		MyData.CurrentTitle = "N/A";
		TxStart = true;
		}


	public void
	CmdVolumeUp()
		{
		string ODT;

		if (MyWINAMP != 0)
			{
			// The ALMERIA path steps by 10 per call; the plain path sends no amount.
			ODT = MakeCmd("/ALMERIA.HTML?incvol=10");
			Req = WinAMP_Requests.GT3_VOLUMEUP;
			}
		else
			{
			ODT = MakeCmd("/volumeup?p=almeria");
			Req = WinAMP_Requests.VOLUMEUP;
			}

		TX = Encoding.ASCII.GetBytes(ODT);
		MyData.CurrentTitle = "N/A";
		TxStart = true;
		}

		public void
		CmdVolumeDn()
			{
			string ODT;

		if (MyWINAMP != 0)
			{
			// Mirrors CmdVolumeUp, with a step of 10 down.
			ODT = MakeCmd("/ALMERIA.HTML?decvol=10");
			Req = WinAMP_Requests.GT3_VOLUMEDOWN;
			}
		else
			{
			ODT = MakeCmd("/volumedown?p=almeria");
			Req = WinAMP_Requests.VOLUMEDOWN;
			}

		TX = Encoding.ASCII.GetBytes(ODT);
		MyData.CurrentTitle = "N/A";
		TxStart = true;
			}


	public void
	CmdSetVolume(double AVolumeInPercent)
		{
			// The input is clamped to 0–100 first. For example, −5 becomes 0 and 130 becomes 100.
			string ODT ;
			int l ;

			// Limit Volume:
			if (AVolumeInPercent <= 0.0)
				AVolumeInPercent = 0.0 ;
			if (AVolumeInPercent >= 100.0)
				AVolumeInPercent = 100.0 ;

			if (MyWINAMP != 0)
			{
				// ALMERIA takes the truncated percent, so 57.9 is sent as 57.
				l = (int)(AVolumeInPercent) ;

				ODT = MakeCmd("/ALMERIA.HTML?volume=" + l.ToString()) ;
				Req = WinAMP_Requests.GT3_VOLUMEDOWN ;
			}
			else
			{
				// The plain path scales to 0–255 and truncates: 50 % → 127.5 → 127 and 100 % →
				// 255. GETVOLUME reverses this scaling.
				l = (int)(AVolumeInPercent*255.0/100.0) ;

				ODT = MakeCmd("/setvolume?p=almeria&level=" + l.ToString()) ;
				Req = WinAMP_Requests.SETVOLUME ;
			}

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
		}

	public void
	CmdToggleRepeat()
		{
		if (MyWINAMP != 0)
			{
			string ODT ;

			ODT = MakeCmd("/ALMERIA.HTML?repeat") ;
			Req = WinAMP_Requests.GT3_TOGGLEREPEAT ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}

	public void
	CmdToggleRepeatAll()
		{
		if (MyWINAMP != 0)
			{
			string ODT ;

			ODT = MakeCmd("/ALMERIA.HTML?repeatall") ;
			Req = WinAMP_Requests.GT3_TOGGLEREPEATALL ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}

	public void
	CmdToggleShuffle()
		{
		if (MyWINAMP != 0)
			{
			string ODT ;

			ODT = MakeCmd("/ALMERIA.HTML?shuffle") ;
			Req = WinAMP_Requests.GT3_TOGGLESHUFFLE ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}

    public void
        CmdSetBalance(double ABalance)
        {
        // Clamped to −100…100. The cast below truncates toward zero, so −42.7 is sent as −42.
        if (ABalance <= -100.0)
            ABalance = -100.0;
        if (ABalance >= 100.0)
            ABalance = 100.0;
            
        // ALMERIA-only; with MyWINAMP 0 the balance is ignored.
        if (MyWINAMP != 0)
            {
            string ODT;
            int l = (int)ABalance;

            ODT = MakeCmd("/ALMERIA.HTML?balance=" + l.ToString());
            Req = WinAMP_Requests.GT3_SETBALANCE;

            TX = Encoding.ASCII.GetBytes(ODT);
            MyData.CurrentTitle = "N/A";
            TxStart = true;
            }
        }

	public void
    CmdPlayFile(string AFile)
		{
		// ALMERIA-only. The file comes from StrParameter, which the double AddCommand overloads
		// leave empty.
		if (MyWINAMP != 0)
			{
			string ODT ;

			// The file name is escaped before it is inserted into the URL.
			ODT = MakeCmd("/ALMERIA.HTML?file=" + Uri.EscapeDataString(AFile)) ;
			Req = WinAMP_Requests.GT3_PLAYFILE ;

			TX = Encoding.ASCII.GetBytes(ODT) ;
			MyData.CurrentTitle = "N/A" ;
			TxStart = true ;
			}
		}

    public void
        CmdClearPlaylist()
        {
        // ALMERIA-only; it sends the clear path.
        if (MyWINAMP != 0)
            {
            string ODT;

            ODT = MakeCmd("/ALMERIA.HTML?clear");
            Req = WinAMP_Requests.GT3_CLEARPLAYLIST;

            TX = Encoding.ASCII.GetBytes(ODT);
            MyData.CurrentTitle = "N/A";
            TxStart = true;
            }
        }

	public void
	CmdGetCurrentTitle()
		{
		string ODT ;

		// The status queries build the same text as MakeCmd, but inline and always on the plain
		// path, whatever MyWINAMP is. They do not reset the title.
		ODT = "GET /getcurrenttitle?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.GETCURRENTTITLE ;
		TxStart = true ;
		}

	public void
	CmdGetOutputTime(int AArg)
		{
		string ODT ;

		// AArg goes into frmt as given, and it picks the parser below: 0 reads milliseconds into
		// the current-time fields, and any other value reads seconds into the song-length fields.
		ODT = "GET /getoutputtime?p=almeria&frmt=" + AArg.ToString() + " HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		if (AArg == 0)
			Req = WinAMP_Requests.GETOUTPUTTIME ;
		else
			Req = WinAMP_Requests.GETOUTPUTTIME1 ;
		TxStart = true ;
		}

	public void
	CmdIsPlaying()
		{
		string ODT ;

		// The reply body is parsed as an integer into MyData.IsPlaying.
		ODT = "GET /isplaying?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.ISPLAYING ;
		TxStart = true ;
		}


	public void
	CmdGetShuffleStatus()
		{
		string ODT ;

		// The reply is parsed into MyData.Shuffle_Status.
		ODT = "GET /shuffle_status?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.SHUFFLE_STATUS ;
		TxStart = true ;
		}


	public void
	CmdGetRepeatStatus()
		{
		string ODT ;

		// The reply is parsed into MyData.Repeat_Status.
		ODT = "GET /repeat_status?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.REPEAT_STATUS ;
		TxStart = true ;
		}


	public void
	CmdGetVolume()
		{
		string ODT ;

		// The reply is 0–255; state 30 turns it into a percent in MyData.CurrentVolume.
		ODT = "GET /getvolume?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.GETVOLUME ;
		TxStart = true ;
		}


	public void
	CmdGetPlayListPos()
		{
		string ODT ;

		// The reply is parsed into MyData.CurrentPlayListPosition.
		ODT = "GET /getlistpos?p=almeria HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.GETPLAYLISTPOS ;
		TxStart = true ;
		}


	public void
	CmdSetPlayListPos(int AIndex)
		{
		string ODT ;

		// The index arrives truncated from the double Parameter. Req SETPLAYLISTPOS has no parser,
		// so the reply is discarded.
		ODT = "GET /setplaylistpos?p=almeria&index=" + AIndex.ToString() + " HTTP/1.1\r\n";
		ODT = ODT + "Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
		ODT = ODT + "Accept-Language: de-at\r\n";
		ODT = ODT + "UA-CPU: x86\r\n";
		ODT = ODT + "User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
		ODT = ODT + "Host: " + MyIP + ":" + MyPort + "\r\n";
		ODT = ODT + "Connection: Keep-Alive\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + "\r\n";
		ODT = ODT + String.Empty;
		ODT = ODT + '\0' ;

		TX = Encoding.ASCII.GetBytes(ODT) ;
		Req = WinAMP_Requests.SETPLAYLISTPOS ;
		TxStart = true ;
		}
	///////////////////////////////////////////////////////////////////////////////
	// Commands:
	public void AddCommand(string ACommand, string AStrParameter)
		{
		// Builds the entry in a local copy. The string overload always sends Parameter 0.
		WinAMP_Commands C = new WinAMP_Commands() ;
		C.Command = ACommand ;
		C.Parameter = 0.0 ;
		C.StrParameter = AStrParameter ;
		// The lock matches the one ThreadProc takes to dequeue, so the list is never changed by
		// two threads at once.
		lock (MyCmds)
			{
			MyCmds.Add(C) ;
			}
		}

	/// <summary>
	/// Used for numeric arguments such as a volume percent, balance, time format or playlist index.
	/// StrParameter is empty here.
	/// </summary>
	public void AddCommand(string ACommand, double AParameter)
		{
		WinAMP_Commands C = new WinAMP_Commands() ;
		C.Command = ACommand ;
		C.Parameter = AParameter ;
		C.StrParameter = "" ;
		lock (MyCmds)
			{
			MyCmds.Add(C) ;
			}
		}

	/// <summary>
	/// For commands without an argument; Parameter defaults to 0.
	/// </summary>
	public void AddCommand(string ACommand)
		{
		AddCommand(ACommand, 0.0) ;
		}

	} // class Winamp
} // namespace WELDEREN
