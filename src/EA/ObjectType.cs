using System;
using System.Runtime.InteropServices;

namespace EA
{
  /// This enumeration defines the available object types.
  [System.Runtime.InteropServices.TypeIdentifier("64FB2BF4-9EFA-11D2-8307-C45586000000", "EA.ObjectType")]
  [System.Runtime.InteropServices.Guid("5E1E504C-95C7-4B14-A0F6-70329F70084A")]
  public enum ObjectType
  {
    /// None
    otNone = 0,

    /// Indicates a Project object
    otProject = 1,

    /// Indicates a Repository object
    otRepository = 2,

    /// Indicates a Collection object
    otCollection = 3,

    /// Indicates an Element object
    otElement = 4,

    /// Indicates a Package object
    otPackage = 5,

    /// Indicates a Model object
    otModel = 6,

    /// Indicates a Connector object
    otConnector = 7,

    /// Indicates a Diagram object
    otDiagram = 8,

    /// Indicates a Requirement object
    otRequirement = 9,

    /// Indicates a Scenario object
    otScenario = 10,

    /// Indicates a Constraint object
    otConstraint = 11,

    /// Indicates a TaggedValue object
    otTaggedValue = 12,

    /// Indicates a File object
    otFile = 13,

    /// Indicates an Effort object
    otEffort = 14,

    /// Indicates a Metric object
    otMetric = 15,

    /// Indicates an Issue object
    otIssue = 16,

    /// Indicates a Risk object
    otRisk = 17,

    /// Indicates a Test object
    otTest = 18,

    /// Indicates a DiagramObject object
    otDiagramObject = 19,

    /// Indicates a DiagramLink object
    otDiagramLink = 20,

    /// Indicates a Resource object
    otResource = 21,

    /// Indicates a ConnectorEnd object
    otConnectorEnd = 22,

    /// Indicates an Attribute object
    otAttribute = 23,

    /// Indicates a Method object
    otMethod = 24,

    /// Indicates a Parameter object
    otParameter = 25,

    /// Indicates a Client object
    otClient = 26,

    /// Indicates an Author object
    otAuthor = 27,

    /// Indicates a Datatype object
    otDatatype = 28,

    /// Indicates a Stereotype object
    otStereotype = 29,

    /// Indicates a Task object
    otTask = 30,

    /// Indicates a Term object
    otTerm = 31,

    /// Indicates a ProjectIssues object
    otProjectIssues = 32,

    /// Indicates an AttributeConstraint object
    otAttributeConstraint = 33,

    /// Indicates an AttributeTag object
    otAttributeTag = 34,

    /// Indicates a MethodConstraint object
    otMethodConstraint = 35,

    /// Indicates a MethodTag object
    otMethodTag = 36,

    /// Indicates a ConnectorConstraint object
    otConnectorConstraint = 37,

    /// Indicates a ConnectorTag object
    otConnectorTag = 38,

    /// Indicates a ProjectResource object
    otProjectResource = 39,

    /// Indicates a Reference object
    otReference = 40,

    /// Indicates a RoleTag object
    otRoleTag = 41,

    /// Indicates a CustomProperty object
    otCustomProperty = 42,

    /// Indicates a Partition object
    otPartition = 43,

    /// Indicates a Transition object
    otTransition = 44,

    /// Indicates an EventProperty object
    otEventProperty = 45,

    /// Indicates an EventProperties object
    otEventProperties = 46,

    /// Indicates a PropertyType object
    otPropertyType = 47,

    /// Indicates a Properties object
    otProperties = 48,

    /// Indicates a Property object
    otProperty = 49,

    /// Indicates a SwimlaneDef object
    otSwimlaneDef = 50,

    /// Indicates a Swimlanes object
    otSwimlanes = 51,

    /// Indicates a Swimlane object
    otSwimlane = 52,

    /// Indicates a ModelWatcher object
    otModelWatcher = 53,

    /// Indicates a ScenarioStep object
    otScenarioStep = 54,

    /// Indicates a ScenarioExtension object
    otScenarioExtension = 55,

    /// Indicates a ParamTag object
    otParamTag = 56,

    /// Indicates a ProjectRole object
    otProjectRole = 57,

    /// Indicates a DocumentGenerator object
    otDocumentGenerator = 58,

    /// Indicates a MailInterface object
    otMailInterface = 59,

    /// Indicates a Simulation object
    otSimulation = 60,

    /// Indicates a TemplateBinding object
    otTemplateBinding = 61,

    /// Indicates a TemplateParameter object
    otTemplateParameter = 62,

    /// Indicates a SearchWindow object
    otSearchWindow = 63,

    /// Indicates a Selection object
    otSelection = 64,

    /// Indicates a Context object
    otContext = 65,

    /// Indicates a TypeInfoProperties object
    otTypeInfoProperties = 66,

    /// Indicates a TypeInfoProperty object
    otTypeInfoProperty = 67,
  }
}
