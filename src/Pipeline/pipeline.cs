/*
 * Runs a console program with redirected streams and turns what happens to it into progress
 * reports. Start reports state 1, launches the process and subscribes to its output, error and
 * exit events. Each stdout line is then reported as 2, each stderr line as -1, and the exit as 0,
 * or as 3 after Stop. Every report goes through the Schedule delegate with one shared
 * pipelineParameter that carries the constructor's ID. Separate methods either run a program to
 * completion and return its combined output, or simply launch one.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;

namespace Pipeline
{
    /// <summary>
    /// 任务状态
    /// 状态0,任务结束
    /// 状态1,任务开始
    /// 状态2,任务未完成
    /// 状态3,意外终止
    /// 状态-1,错误输出
    /// 状态-2,进程无法启动
    /// </summary>
    public class pipeline
    {
        public event callback_pipeline Schedule;
        public event System.EventHandler Exited;
        private System.Diagnostics.Process process = new System.Diagnostics.Process();
        //执行lame的路径
        private string lame;
        /// <summary>
        /// Decodes both stdout and stderr. Change it through _StandardOutputEncoding before Start
        /// or executeConsole, because it is copied into StartInfo only in those methods.
        /// </summary>
        private System.Text.Encoding StandardOutputEncoding = System.Text.Encoding.UTF8;
        public System.Text.Encoding _StandardOutputEncoding
        {
            get { return StandardOutputEncoding; }
            set { StandardOutputEncoding = value; }
        }


        /// <summary>
        /// Holds the message of the last exception caught while reporting a stdout line. It stays
        /// the literal text "null" until one occurs.
        /// </summary>
        private string LastError = "null";
        public string _LastError()
        {
            return LastError;
        }
        //转换进程ID,与主程序列表项对应
        private int id;
        /// <summary>
        /// Changing _Id after construction does not reach pipeline_E, so reports keep carrying the
        /// ID given to the constructor.
        /// </summary>
        public int _Id
        { set { id = value; } get { return id; } }
        //是否停止
        private bool stop = false;
        //状态变量
        private bool isQuit = true;
        //进度报告参数
        private pipelineParameter pipeline_E = new pipelineParameter();
        //构造函数，进程ID，路径，引用委托
        public pipeline(int ID, string lamePath, callback_pipeline schedule)
        {
            // Start calls Schedule without a null check, so schedule must be non-null. The single
            // pipeline_E object is mutated and reused for every report, so a handler must copy
            // _State and _Text during the call rather than keep the object.
            lame = lamePath;
            id = ID;
            pipeline_E._Id = ID;

            //委托函数组合
            Schedule += schedule;
        }
        /// <summary>
        /// 启动一个控制台进程 
        /// </summary>
        /// <param name="CommandLine">进程参数</param>
        /// <returns>进程启动情况</returns>
        public bool Start(string CommandLine)
        {
            //设置状态
            try
            {
                // isQuit false lets pro_Exited report the exit. State 1 is reported before the
                // launch, so handlers see it even when the launch then fails with -2.
                isQuit = false;
                //MainFrom “转换任务开始”
                pipeline_E._State = 1;
                Schedule(this, pipeline_E);//调用委托函数   

                // The lame field from the constructor is the executable. UseShellExecute false is
                // required for stream redirection, and CreateNoWindow keeps the console hidden.
                process.StartInfo.FileName = lame;
                process.StartInfo.Arguments = CommandLine;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

                //标准输出流重定向
                process.StartInfo.RedirectStandardOutput = true;
                //标准输出设置转换格式
                process.StartInfo.StandardOutputEncoding = StandardOutputEncoding;
                process.StartInfo.StandardErrorEncoding = StandardOutputEncoding;
                //标准输入流重定向
                process.StartInfo.RedirectStandardInput = true;
                //标准错误流重定向
                process.StartInfo.RedirectStandardError = true;
                //关联标准输出事件
                process.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(p_OutputDataReceived);
                // These handlers run on thread-pool threads, so Schedule is called off the UI
                // thread for states 2, -1, 0 and 3.
                process.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(p_ErrorDataReceived);
                //为进程退出设置事件
                process.EnableRaisingEvents = true;
                process.Exited += new System.EventHandler(pro_Exited);

                //启动进程
                Boolean started = process.Start();

                //调用启动输出
                process.BeginOutputReadLine();
                // The output and error events fire only after BeginOutputReadLine and
                // BeginErrorReadLine have been called on the started process.
                process.BeginErrorReadLine();
                //检测启动情况
                if (!started)
                {
                    isQuit = true;
                    pipeline_E._State = -2;
                    Schedule(this, pipeline_E);
                    return started;
                }
                // stop is cleared only after a successful launch, so a later Kill through Stop
                // turns the exit state into 3.
                stop = false;


                return started;
            }
            catch (System.Exception)
            {
                // Launch errors, such as a missing executable, are reported as -2, and the caller
                // gets false.
                pipeline_E._State = -2;
                Schedule(this, pipeline_E);
                return false;
            }

        }
        /// <summary>
        /// 返回dos命令
        /// </summary>
        /// <param name="CommandLine">dos代码</param>
        /// <returns></returns>
        public string executeConsole(string CommandLine)
        {
            // Runs the lame program on this instance's process object to completion and returns
            // stdout followed by stderr. The literal "null" is returned if the process does not
            // start or an error occurs. The finally block closes the same process object that
            // Start uses.
            string returnMsg = "null";
            //获取控制台进程启动信息
            process.StartInfo.FileName = lame;
            process.StartInfo.Arguments = CommandLine;
            process.StartInfo.UseShellExecute = false;
            //输出重定向
            process.StartInfo.RedirectStandardOutput = true;
            //设置转换编码
            process.StartInfo.StandardOutputEncoding = StandardOutputEncoding;
            //标准错误设置转换编码
            process.StartInfo.StandardErrorEncoding = StandardOutputEncoding;

            process.StartInfo.RedirectStandardInput = true;

            process.StartInfo.RedirectStandardOutput = true;

            process.StartInfo.RedirectStandardError = true;

            process.StartInfo.CreateNoWindow = true;
            //启动线程，并获取其标准输出流
            try
            {
                if (process.Start())
                {
                    // The fixed line is written to stdin before reading. stderr is read on its own
                    // task while stdout is read here, so a full pipe cannot block the child; the
                    // result is all of stdout, then stderr.
                    process.StandardInput.WriteLine(@"clearlocks -verbos");
                    System.Threading.Tasks.Task<string> errorText = process.StandardError.ReadToEndAsync();
                    // ReadToEnd returns only when the child closes stdout, normally when it exits,
                    // so this call blocks for the program's whole run.
                    string outStr = process.StandardOutput.ReadToEnd();
                    outStr += errorText.Result;
                    returnMsg = outStr;
                }
            }
            catch
            {
            }
            finally
            {
                //调用完毕关闭进程
                if (process != null)
                    process.Close();
            }
            return returnMsg;
        }

        /// <summary>
        /// 转换进程输出流处理事件，返回一行输出流
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void p_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {



            // A null Data marks the end of stdout and is not reported.
            if (e.Data != null)
            {
                try
                {

                    // The stdout and stderr readers share pipeline_E, so each report holds it.
                    lock (pipeline_E)
                    {
                        pipeline_E._State = 2;
                        pipeline_E._Text = e.Data;
                        Schedule(this, pipeline_E);
                    }

                }

                catch (System.Exception ex)
                {
                    LastError = ex.Message;
                }

            }
        }
        private void p_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {

            // Unlike stdout, the end-of-stream null is still reported, as state -1 with empty
            // text. Handlers therefore get one extra -1 report when stderr closes.
            lock (pipeline_E)
            {
                pipeline_E._State = -1;
                try
                {


                    pipeline_E._Text = e.Data == null ? "" : e.Data;


                }

                catch (System.Exception ex)
                {
                    LastError = ex.Message;
                }
                Schedule(this, pipeline_E);
            }
        }
        //进程结束判断
        private void pro_Exited(object sender, System.EventArgs e)
        {
            // WaitForExit with no timeout also waits until both redirected streams are read to
            // the end, so the last output lines are reported before the final state.
            process.WaitForExit();
            // stop is true only when Stop was called after a successful launch, which tells a
            // killed run (3) from a normal end (0).
            if (stop == true)
            {
                pipeline_E._State = 3;

            }
            else
            {
                pipeline_E._State = 0;
            }
            // isQuit is false only from the start of Start until the first exit or a failed
            // launch. Setting it true afterwards keeps the exit from being reported twice.
            if (!isQuit)
            {
                Schedule(this, pipeline_E);
            }
            isQuit = true;
        }
        //停止进程
        public void Stop()
        {
            try
            {

                // stop is set before Kill so the exit handler reports 3. Kill throws if the
                // process never started or has already exited, and the exception reaches the
                // caller.
                stop = true;
                process.Kill();

            }

            catch (System.Exception)
            {
                throw;
            }

        }

        public void Close()
        {
            // Releases the process's resources. After this, the process can no longer be queried
            // or killed through this object.
            process.Close();
        }
        //快速执行静态控制台命令，lame路径，命令行字符串，返回执行过程
        public static string executeConsole(string consolePath, string CommandLine, Encoding standardOutputEncoding)
        {
            // Same flow as the instance executeConsole, but on a new Process per call, with the
            // given encoding for both streams. The literal "null" means no output was obtained.
            string returnMsg = "null";
            //获取控制台进程启动信息
            System.Diagnostics.Process process = new System.Diagnostics.Process();

            process.StartInfo.FileName = consolePath;
            process.StartInfo.Arguments = CommandLine;

            process.StartInfo.UseShellExecute = false;
            //输出重定向
            process.StartInfo.RedirectStandardOutput = true;
            //设置转换格式
            process.StartInfo.StandardOutputEncoding = standardOutputEncoding;
            process.StartInfo.StandardErrorEncoding = standardOutputEncoding;

            process.StartInfo.RedirectStandardInput = true;

            process.StartInfo.RedirectStandardOutput = true;

            process.StartInfo.RedirectStandardError = true;

            process.StartInfo.CreateNoWindow = true;
            //启动线程，并获取其标准输出流
            try
            {
                if (process.Start())
                {
                    process.StandardInput.WriteLine(@"clearlocks -verbos");
                    System.Threading.Tasks.Task<string> errorText = process.StandardError.ReadToEndAsync();
                    string outStr = process.StandardOutput.ReadToEnd();
                    outStr += errorText.Result;
                    returnMsg = outStr;
                }
            }
            catch
            {
            }
            finally
            {
                //调用完毕关闭进程
                process.Close();
            }
            return returnMsg;
        }

        //EXE调用元素，exe路径，命令行字符串
        public static bool run(string consolePath, string CommandLine, System.Diagnostics.ProcessWindowStyle DisplayMode = System.Diagnostics.ProcessWindowStyle.Normal, bool isWaitFor = false)
        {
            // Without redirection the program gets its own window in the given style. true means
            // only that no exception was thrown. With isWaitFor false, the method returns as soon
            // as the process is launched.
            bool status = true;
            try
            {
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = consolePath;
                proc.StartInfo.Arguments = CommandLine;
                proc.StartInfo.WindowStyle = DisplayMode;
                proc.Start();
                //等待进程结束
                if (isWaitFor)
                {
                    proc.WaitForExit();
                }
                // Releases the handle; a process still running is not affected.
                proc.Close();

            }
            catch
            {
                status = false;
            }
            return status;
        }

        private void void_Exited(object sender, System.EventArgs e)
        {
            // Forwards to the public Exited event with this instance as the sender.
            Exited(this, e);
        }
        private void void_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {

        }

        public static string executeConsole(string consolePath, string CommandLine)
        {
            // Defaults the encoding of both streams to UTF-8.
            return executeConsole(consolePath, CommandLine, System.Text.Encoding.UTF8);
        }

    }
}
