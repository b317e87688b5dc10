namespace Pipeline
{
    /// <summary>
    /// 这个委托用于传递上下文的回调
    /// </summary>
    /// <param name="sender">调用函数的对象</param>
    /// <param name="e"></param>
    public delegate void callback_pipeline(object sender, pipelineParameter e);
}
