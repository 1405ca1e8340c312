/*
 * Carries a queue of text messages as the payload of an event.
 */
using System;
using System.Collections.Generic;

namespace Visio
{
  public class GenericEventArgs : EventArgs
  {
    public Queue<String> Messages { get; set; }

    public GenericEventArgs()
    {
      Messages = new Queue<String>();
    }
  }

}
