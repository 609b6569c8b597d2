/*
 * Bundles an operation's result with messages and, when an exception was recorded, the error flag
 * and the last exception.
 */
using System;
using System.Collections.Generic;

namespace jp.torlatix.util {
  public class TransitoryMessage<T> {

    public bool isError { get; private set; }

    public List<string> MessageList { get; private set; }

    public Exception Exception { get; private set; }

    public T Result { get; set; }

    public TransitoryMessage() {
      isError = false;
      MessageList = new List<string>();
    }

    public TransitoryMessage(T Result, string message) : this() {
      this.Result = Result;
      this.addMessage(message);
    }

    public TransitoryMessage(T Result) : this() {
      this.Result = Result;
    }

    public TransitoryMessage(string message) : this() {
      this.addMessage(message);
    }

    /// <summary>
    /// Records the text and then ex.Message, so new TransitoryMessage&lt;int&gt;("failed", ex) ends
    /// with two messages and isError true.
    /// </summary>
    public TransitoryMessage(string message, Exception ex) : this() {
      this.addMessage(message);
      this.addMessage(ex);
    }

    public TransitoryMessage(Exception ex) : this() {
      this.addMessage(ex);
    }

    /// <summary>
    /// Plain text never sets isError; only the overloads taking an exception do, and each of them
    /// overwrites Exception.
    /// </summary>
    public void addMessage(string message) {
      MessageList.Add(message);
    }

    /// <summary>
    /// Unlike the matching constructor, this adds only the given text, not ex.Message.
    /// </summary>
    public void addMessage(string message, Exception ex) {
      MessageList.Add(message);
      Exception = ex;
      isError = true;
    }

    public void addMessage(Exception ex) {
      MessageList.Add(ex.Message);
      Exception = ex;
      isError = true;
    }
  }
}
