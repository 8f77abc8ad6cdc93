/*
 * Demonstrates C# multicast events: TestToggle.Start builds a publisher, attaches two handlers and
 * raises the event, which logs one string.
 */
using UnityEngine;

//事件汇

public class Publishser
{
	//声明事件，类型为 GeneralEventHandler
	public event GeneralEventHandler NumberChanged; //Publish

	public void DoSomething()
	{
		// A null event means no handler is attached.
		if (NumberChanged != null) //检查是否有订阅者订阅事件
		{
			//如果有订阅者，则执行所有订阅者的事件处理函数
			string result = NumberChanged();
			Debug.Log(result);
		}
	}
}


public class Subscriber1
{
	public Subscriber1()
	{
	}

	public string OnNumberChanged()
	{
		return "Subscriber1";
	}
}

public class Subscriber2
{
	public Subscriber2()
	{
	}

	public string OnNumberChanged()
	{
		return "Subscriber2";
	}
}

public class Subscriber3
{
	public Subscriber3()
	{
	}

	public string OnNumberChanged()
	{
		return "Subscriber3";
	}
}


public class TestToggle : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Publishser publisher = new Publishser();

		Subscriber1 subscriber1 = new Subscriber1();
		Subscriber2 subscriber2 = new Subscriber2();

		// Removing a handler that was never added has no effect.
		publisher.NumberChanged -= subscriber1.OnNumberChanged;
		publisher.NumberChanged += subscriber2.OnNumberChanged;
		publisher.NumberChanged += subscriber1.OnNumberChanged;

		publisher.DoSomething();
	}
}
