-- Item texts: attrName<attribute id> names an attribute.
return {
    attrName1 = "HP",
    attrName2 = "Attack",
    attrName3 = "Defence",
    attrName4 = "Crit",
}
