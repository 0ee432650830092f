using System;
using System.Reflection;
using UnityEngine;

// Callback signatures for state handlers and edge conditions
public delegate void stateCallback();
public delegate bool determineEdgeCondition();

// Information about an edge
[System.Serializable]
public class StateEdge {
	public determineEdgeCondition condition;
	public int dest;
}

// A particular state - contains a bunch of information about transitions
[System.Serializable]
public class StateNode {
	public stateCallback enter;
	public stateCallback onGUI;
	public stateCallback update;
	public stateCallback exit;
	
	public StateEdge[]  edges;
}

// Actual data configuration - used at editor time.
[System.Serializable]
public class StateEdgeInfo { // to be set in the editor
	public string dest; 
	public bool isPassThru;
}

[System.Serializable]
public class StateNodeInfo { // to be set in the editor
	public string name;
	public StateEdgeInfo[] edges;
}

// toolkit component
[System.Serializable]
public class StateMachine {
	
    /// <summary>
    /// Node index follows array order here, and element 0 is the starting state.
    /// </summary>
    public StateNodeInfo[]  stateDescription; // to be configure in the inspector
	StateNode[] states; 
	public int  currentNode = 0;
	bool isInitial = true;
	
	// To be called by OnGUI
	public virtual void OnGUI() {
		this.states[this.currentNode].onGUI();
	}
	
	// To be called by Update()
	public virtual void Update() {
		// The starting state's enter runs on the first Update rather than at bind time, so Bind
		// must be called before that.
		if (isInitial) {
			this.states[this.currentNode].enter();
			isInitial = false;
		}
		
		this.CheckNodes();
		this.states[this.currentNode].update();
	}
	
	// executed until all pass-thrus have been traversed
	public virtual void CheckNodes() {
		// The first edge whose condition is true wins, so edge order sets priority.
		for (int i = 0; i < this.states[this.currentNode].edges.Length; ++i) {
			if (this.states[this.currentNode].edges[i].condition()){
				this.states[this.currentNode].exit();
				this.currentNode = this.states[this.currentNode].edges[i].dest;
				this.states[this.currentNode].enter();
				
				// if this is a pass-thru do everything again
				this.CheckNodes();
				break;
			}
		}
	}
		
	// find and connect relevant method delegates
	public virtual void Bind(object o) {
		System.Type type = o.GetType();
		MethodInfo[] methods = type.GetMethods();

		this.states = new StateNode[this.stateDescription.Length];
		for (int i = 0; i < this.stateDescription.Length; ++i) {
			StateNodeInfo stateInfo = this.stateDescription[i];
			this.states[i] = new StateNode();
			StateNode curState = this.states[i];
			string prefix = "SM_" + stateInfo.name;
			
			curState.enter = this.FindMethod(o, type, methods, prefix + "_enter");
			curState.onGUI = this.FindMethod(o, type, methods, prefix + "_ongui");
			curState.update = this.FindMethod(o, type, methods, prefix + "_update");
			curState.exit = this.FindMethod(o, type, methods, prefix + "_exit");
			
			curState.edges = new StateEdge[stateInfo.edges.Length];
			for (int j = 0; j < stateInfo.edges.Length; ++j) {
				StateEdgeInfo edge = stateInfo.edges[j]; 
				curState.edges[j] = new StateEdge();
				curState.edges[j].dest = this.FindNodeIndex(edge.dest);

				// An edge that names an unknown state fails binding at once.
				if (curState.edges[j].dest == -1) throw new System.Exception("Improper node name in edge (" + prefix + "_TO_" + edge.dest + ")");
				// An edge with no matching test method behaves as always true.
				if (!edge.isPassThru) curState.edges[j].condition = FindMethodBool(o, type, methods, prefix + "_TO_" + edge.dest );
				else curState.edges[j].condition = this.ReturnsTrue;
			}
		}
	}
	
    // useful 
    public virtual int FindNodeIndex(string name) {
        for (int i = 0; i < this.stateDescription.Length; ++i) if (this.stateDescription[i].name.ToLower() == name.ToLower()) return(i);
        return(-1);
    }
	
	public virtual void Empty() { }
	public virtual bool ReturnsTrue() { return(true); } 
	
    // given a name and the target object, see if we can find it in the target - if so we'll return the delegate to it
	public virtual stateCallback FindMethod(object o, System.Type type, MethodInfo[] methods, string name) {	
		foreach(MethodInfo curMethod in methods) {
			if (curMethod.Name.ToLower() == name.ToLower()) {
				// The false argument means a method whose signature does not match returns null
				// rather than throwing; such a method is passed over.
				stateCallback callback = (stateCallback)System.Delegate.CreateDelegate(typeof(stateCallback), o, curMethod, false);
				if (callback != null) return(callback);
			}
		}
		// A missing handler becomes a do-nothing delegate so callers never need a null check.
		return(this.Empty);
	}
	
    // do the same for delegates that return bools
	public virtual determineEdgeCondition FindMethodBool(object o, System.Type type, MethodInfo[] methods, string name) {	
		foreach(MethodInfo curMethod in methods) {
			if (curMethod.Name.ToLower() == name.ToLower()) {
				determineEdgeCondition condition = (determineEdgeCondition)System.Delegate.CreateDelegate(typeof(determineEdgeCondition), o, curMethod, false);
				if (condition != null) return(condition);
			}
		}
		return(this.ReturnsTrue);
	}
}
