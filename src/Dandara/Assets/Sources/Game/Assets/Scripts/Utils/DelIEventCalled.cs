// Raised by an IEvent after it has invoked its event.
public delegate void DelIEventCalled();
